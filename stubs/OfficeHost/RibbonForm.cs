// Stand-in for the Office program that loads the add-in: it opens a document in the stand-in
// application, creates Connect as Office would, shows the ribbon that GetCustomUI returns and
// calls the callbacks that the ribbon XML names, above a read-only view of the document.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Extensibility;
using Microsoft.Office.Core;
using Zenrerix.Notii.Site.Client.MsOffice2007.Addin;

namespace OfficeHost
{
    public class RibbonControl : IRibbonControl
    {
        public RibbonControl(string strId) { Id = strId; }
        public string Id { get; private set; }
        /// <summary>
        /// This is always null here, while Office passes the window that holds the ribbon.
        /// </summary>
        public object Context { get { return null; } }
        /// <summary>
        /// This is always an empty string here, while Office returns the control's tag attribute.
        /// </summary>
        public string Tag { get { return ""; } }
    }

    public class RibbonForm : Form, IRibbonUI
    {
        private readonly OfficeDocument _oDocument;
        private readonly Connect _oConnect = new Connect();
        private readonly ToolStrip _oToolStrip = new ToolStrip();
        private readonly TextBox _oView = new TextBox();
        private readonly Dictionary<string, KeyValuePair<XmlElement, ToolStripItem>> _dicControls = new Dictionary<string, KeyValuePair<XmlElement, ToolStripItem>>();

        public RibbonForm(OfficeDocument oDocument)
        {
            _oDocument = oDocument;
            Text = oDocument.Title;
            Size = new Size(900, 600);
            _oView.Multiline = true;
            _oView.ReadOnly = true;
            _oView.ScrollBars = ScrollBars.Both;
            _oView.Dock = DockStyle.Fill;
            _oView.HideSelection = false;
            _oToolStrip.Dock = DockStyle.Top;
            _oToolStrip.ImageScalingSize = new Size(16, 16);
            Controls.Add(_oView);
            Controls.Add(_oToolStrip);

            Array custom = new object[0];
            // The form itself is passed as the add-in instance, where Office passes the COMAddIn
            // object for the add-in.
            _oConnect.OnConnection(oDocument.Application, ext_ConnectMode.ext_cm_Startup, this, ref custom);
            _oConnect.OnStartupComplete(ref custom);
            XmlDocument oXml = new XmlDocument();
            // The ribbon ID is built from Kind, so Excel asks for Microsoft.Excel.Document and
            // PowerPoint for Microsoft.PowerPoint.Document; Office uses Microsoft.Excel.Workbook
            // and Microsoft.PowerPoint.Presentation.
            oXml.LoadXml(((IRibbonExtensibility)_oConnect).GetCustomUI("Microsoft." + oDocument.Kind + ".Document"));
            foreach (XmlElement oGroup in oXml.GetElementsByTagName("group"))
            {
                foreach (XmlNode oNode in oGroup.ChildNodes)
                {
                    if (oNode is XmlElement)
                        _oToolStrip.Items.Add(CreateItem((XmlElement)oNode));
                }
            }
            string strOnLoad = oXml.DocumentElement.GetAttribute("onLoad");
            if (strOnLoad != "")
                Call(strOnLoad, this);
            ((IRibbonUI)this).Invalidate();
            ShowDocument();
        }

        #region ribbon

        private ToolStripItem CreateItem(XmlElement oElement)
        {
            ToolStripItem oItem;
            if (oElement.Name == "splitButton")
            {
                ToolStripSplitButton oSplit = new ToolStripSplitButton();
                foreach (XmlElement oChild in oElement.GetElementsByTagName("*"))
                {
                    if (oChild.Name == "button" && oSplit.Tag == null)
                    {
                        oSplit.Tag = oChild;
                        Register(oChild, oSplit);
                        oSplit.ButtonClick += delegate { Act(oChild, false); };
                    }
                    else if (oChild.Name == "checkBox" || oChild.Name == "button")
                        oSplit.DropDownItems.Add(CreateItem(oChild));
                }
                oItem = oSplit;
            }
            else if (oElement.Name == "checkBox")
            {
                ToolStripMenuItem oMenuItem = new ToolStripMenuItem();
                oMenuItem.Click += delegate { Act(oElement, !oMenuItem.Checked); };
                oItem = oMenuItem;
            }
            else
            {
                oItem = new ToolStripButton();
                oItem.Click += delegate { Act(oElement, false); };
            }
            Register(oElement, oItem);
            return oItem;
        }

        private void Register(XmlElement oElement, ToolStripItem oItem)
        {
            _dicControls[oElement.GetAttribute("id")] = new KeyValuePair<XmlElement, ToolStripItem>(oElement, oItem);
        }

        private object Get(XmlElement oElement, string strName, object oDefault)
        {
            if (oElement.HasAttribute(strName))
            {
                string strValue = oElement.GetAttribute(strName);
                return oDefault is bool ? (object)(strValue == "true") : strValue;
            }
            string strCallback = oElement.GetAttribute("get" + char.ToUpper(strName[0]) + strName.Substring(1));
            if (strCallback == "")
                return oDefault;
            try
            {
                object oValue = Call(strCallback, new RibbonControl(oElement.GetAttribute("id")));
                return oValue ?? oDefault;
            }
            catch (TargetInvocationException)
            {
                return oDefault; //Office leaves the control at its default.
            }
        }

        private void Refresh(string strId)
        {
            XmlElement oElement = _dicControls[strId].Key;
            ToolStripItem oItem = _dicControls[strId].Value;
            oItem.Enabled = (bool)Get(oElement, "enabled", true);
            oItem.Visible = (bool)Get(oElement, "visible", true);
            if (oElement.Name == "splitButton")
                return; //Its button gives the label and the image.
            oItem.Name = strId;
            bool bShowLabel = (bool)Get(oElement, "showLabel", true);
            oItem.Text = bShowLabel || oItem is ToolStripMenuItem ? (string)Get(oElement, "label", "") : "";
            if (oItem is ToolStripMenuItem)
                ((ToolStripMenuItem)oItem).Checked = (bool)Get(oElement, "pressed", false);
            Get(oElement, "image", null); //No images: Mono has no IPictureDisp.
        }

        private void Act(XmlElement oElement, bool bPressed)
        {
            string strAction = oElement.GetAttribute("onAction");
            if (strAction == "")
                return;
            _oDocument.Select(_oView.SelectionStart, _oView.SelectionLength);
            RibbonControl oControl = new RibbonControl(oElement.GetAttribute("id"));
            try
            {
                if (oElement.Name == "checkBox")
                    Call(strAction, oControl, bPressed);
                else
                    Call(strAction, oControl);
            }
            catch (TargetInvocationException ex)
            {
                MessageBox.Show(ex.InnerException.Message, Text);
            }
            // Every action is followed by saving the document and reloading the view, which Office
            // does not do after a ribbon callback.
            _oDocument.Save();
            ShowDocument();
        }

        private object Call(string strMethod, params object[] oArgs)
        {
            return _oConnect.GetType().InvokeMember(strMethod, BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance, null, _oConnect, oArgs);
        }

        void IRibbonUI.Invalidate()
        {
            foreach (string strId in _dicControls.Keys)
                Refresh(strId);
        }

        public void InvalidateControl(string ControlID)
        {
            Refresh(ControlID);
        }

        #endregion ribbon

        private void ShowDocument()
        {
            int nStart = _oView.SelectionStart;
            _oView.Text = _oDocument.GetText();
            _oView.Select(Math.Min(nStart, _oView.TextLength), 0);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            Array custom = new object[0];
            _oConnect.OnBeginShutdown(ref custom);
            _oConnect.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
            // The document is saved without asking on close, where Office asks whether to keep
            // unsaved changes.
            _oDocument.Save();
            base.OnFormClosed(e);
        }
    }
}
