using Zenrerix.Notii.Site.Client.Translates;
using System;
using System.Runtime.CompilerServices;

namespace Zenrerix.Notii.Site.Client.MsOffice2007.Addin
{
    /// <summary>
    /// Translate event arguments
    /// </summary>
    public class TranslateEventArgs : System.EventArgs
    {
        //-------------------------------------------------
        //private variables
        /// <summary>
		/// Gets ProgressRate of the translation.
        /// </summary>    
        private int _nProgressRate;
		public int ProgressRate {get {return _nProgressRate;}}
        private string _strSrcText="";
        /// <summary>
        /// Gets or sets the source text which must already be sent to.
        /// </summary>
        public string SrcText {get {return _strSrcText;} set {_strSrcText=value;}}
        private string _strTgtText="";
        /// <summary>
        /// Gets or sets The target text which must been received.
        /// </summary>
        public string TgtText {get {return _strTgtText;} set {_strTgtText=value;}}
        /// <summary>
        /// The progress rate is fixed when the arguments are built; handlers can still replace
        /// either text.
        /// </summary>
        public TranslateEventArgs(int nProgressRate, string strSrcText, string strTgtText)
		  :base()
        {
            _nProgressRate = nProgressRate;
            _strSrcText = strSrcText;
            _strTgtText = strTgtText;
        }
    }
    /// <summary>
    /// Extends translates with event entry defination for event handle.
    /// </summary>
    class TranslatesEx : Translate
    {
        /// <summary>
        /// Represents translate FireEventHandle for Delegate Defination.
        /// </summary>
        public delegate void FireEventHandler(object sender, TranslateEventArgs fe);
        private FireEventHandler myEvent;
        /// <summary>
        /// Occurs when FireEvent_SubString event rised.
        /// </summary>
        public event FireEventHandler FireEvent
        {
            // Synchronized locks this instance during add and remove, so subscribes and
            // unsubscribes on different threads do not lose each other's handlers.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                myEvent += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                myEvent -= value;
            }
        }

        /// <summary>
        /// The base class calls this once per sentence with its progress rate and texts, and once
        /// more with 100 and empty texts when a batch ends. Handlers run synchronously, so a slow
        /// handler delays the next sentence.
        /// </summary>
        public override void FireEvent_SubString(int nProgressRate, string strSrcText, string strTgtText)
        {
            TranslateEventArgs e = new TranslateEventArgs(nProgressRate, strSrcText, strTgtText);
            myEvent(this, e);
        }
    }
}
