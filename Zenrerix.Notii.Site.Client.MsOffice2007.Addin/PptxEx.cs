using System;
using System.Runtime.CompilerServices;
using Zenrerix.Component.MsOffice2007.PowerPoint;

namespace Zenrerix.Notii.Site.Client.MsOffice2007.Addin{
   /// <summary>
   /// PowerPoint event arguments
   /// </summary>
    public class PptEventArgs : EventArgs
    {
        //-------------------------------------------------
        //private variables
        private string _strSrcText="";
    
    	/// <summary>
    	/// the source Text value for FireEvent_SubString(string strSrcText);
    	/// </summary>
    	public string SrcText {get {return _strSrcText;}}
        /// <summary>
        /// TgtText starts as "", so a handler that never sets it yields an empty result.
        /// </summary>
        private string _strTgtText="";
        /// <summary>
        /// Gets or sets The target text value retrive back from the event handler.
        /// </summary>
        public string TgtText {get {return _strTgtText;} set {_strTgtText=value;}}
        
        public PptEventArgs(string strSrcText)
  		  :base()
        {
            _strSrcText = strSrcText;
        }
    }
      /// <summary>
    /// Extends pptx with event entry defination for event handle.
    /// </summary>
    class PptxEx:Pptx
    {
        /// <summary>
        /// Represents pptx FireEventHandle for Delegate Defination.
        /// </summary>
        public delegate void FireEventHandler(object sender, PptEventArgs fe);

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
            PptEventArgs e = new PptEventArgs(strSrcText);
            myEvent(this, e);
            return e.TgtText;
        }

    }
}
