using System;
using System.Runtime.CompilerServices;
using Zenrerix.Component.MsOffice2007.Excel;

namespace Zenrerix.Notii.Site.Client.MsOffice2007.Addin{
    /// <summary>
    /// Excel event arguments
    /// </summary>
    public class XlsEventArgs : EventArgs
    {
        //-------------------------------------------------
        //private variables
        private string _strSrcText = "";
        /// <summary>
        /// the source Text value for FireEvent_SubString(string strSrcText);
        /// </summary>
        public string SrcText { get { return _strSrcText; } }
        private string _strTgtText = "";
        /// <summary>
        /// Gets or sets The target text value retrive back from the event handler.
        /// </summary>
        public string TgtText { get { return _strTgtText; } set { _strTgtText = value; } }

        /// <summary>
        /// The target text starts empty and stays empty unless a handler assigns it.
        /// </summary>
        public XlsEventArgs(string strSrcText)
          : base()
        {
            _strSrcText = strSrcText;
        }
    }
    /// <summary>
    /// Extends xlsx with event entry defination for event handle.
    /// </summary>
    class XlsxEx : Xlsx
    {
        /// <summary>
        /// Represents Xlsx FireEventHandle for Delegate Defination.
        /// </summary>
        public delegate void FireEventHandler(object sender, XlsEventArgs fe);
 
        private FireEventHandler myEvent;
        public event FireEventHandler FireEvent
        {
            // Synchronized locks this instance so concurrent subscribe and unsubscribe calls do
            // not lose handlers.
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
        /// Asks subscribers to translate one piece of text. All handlers share one argument object,
        /// so the last handler to set TgtText decides the result. If no handler sets it, the result
        /// is the empty string.
        /// </summary>
        public override string FireEvent_SubString(string strSrcText)
        {
            XlsEventArgs e = new XlsEventArgs(strSrcText);
            myEvent(this, e);
            return e.TgtText;
        }

    }
}
