using Zenrerix.Component.MsOffice2007.Word;
using System;
using System.Runtime.CompilerServices;

namespace Zenrerix.Notii.Site.Client.MsOffice2007.Addin
{
    /// <summary>
    /// Word event arguments
    /// </summary>
    public class DocEventArgs : System.EventArgs
    {
        //-------------------------------------------------
        //private variables
        private string _strSrcText = "";
        
        /// <summary>
		    /// the source Text value for FireEvent_SubString(string strSrcText);
		    /// </summary>
		    public string SrcText {get {return _strSrcText;}}
        /// <summary>
        /// TgtText starts as "", so a handler that never sets it yields an empty result.
        /// </summary>
        private string _strTgtText = "";
        /// <summary>
        /// Gets or sets The target text value retrive back from the event handler.
        /// </summary>
        public string TgtText {get {return _strTgtText;} set {_strTgtText=value;}}
        
        public DocEventArgs(string strSrcText):base()
        {
            _strSrcText = strSrcText;
        }
    }
    /// <summary>
    /// Extends docx with event entry defination for event handle.
    /// </summary>
    class DocxEx : Docx
    {
        /// <summary>
        /// Represents docx FireEventHandle for Delegate Defination.
        /// </summary>
        public delegate void FireEventHandler(object sender, DocEventArgs fe);

        /// <summary>
        /// MethodImplOptions.Synchronized on instance accessors locks on this object, so concurrent
        /// subscribe and unsubscribe calls are serialized.
        /// </summary>
        private FireEventHandler myEvent;
        public event FireEventHandler FireEvent
        {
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
        /// Each substring handed over by the base class goes to the handlers. They write the
        /// translation into TgtText, and with several subscribers the last write wins.
        /// </summary>
        public override string FireEvent_SubString(string strSrcText)
        {
            DocEventArgs e = new DocEventArgs(strSrcText);
            myEvent(this, e);
            return e.TgtText;
        }
    }
}
