/*
 * A dialog where the user picks a translation direction, types source text and presses the
 * translate button, which raises FireEvent. The event passes only EventArgs.Empty, so a handler
 * works through the public properties: SrcLangCode, TgtLangCode and SrcText to read, TgtText to
 * write. The combo's selected index picks the same position in both language code arrays. Errors
 * in the constructor and the click handler are caught, and only their message is kept in
 * _strErrorMessage.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zenrerix.Notii.Site.Client.Dialogs
{
    /// <summary>
    /// 간단 번역 창. [번역 버튼 -> FireEvent, 처리기가 TgtText 를 채운다.]
    /// </summary>
    public class SimpleTranslateDlg : DlgBase
    {
        /// <summary>
        /// The handler returns true when it translated. On false, or when no handler is attached,
        /// the click handler shows the failure message.
        /// </summary>
        public delegate bool FireEventHandler(object sender, EventArgs e);

        private string _strErrorMessage = "";
        private string[] _strTranLangCodes;
        private string[] _strSrcLangCodes;
        private string[] _strTgtLangCodes;
        private ComboBox comboBox_LangPair;
        private TextBox textBox_SrcText;
        private TextBox textBox_TgtText;
        private Label label_Message;

        #region event

        //번역 버튼을 누를 때 발생.
        public event FireEventHandler FireEvent;

        #endregion event

        #region constructor

        /// <summary>
        /// tranLangCodes decides how many combo items there are, and null counts as empty.
        /// srcLangCodes and tgtLangCodes are read by the same index. An array shorter than
        /// tranLangCodes gives an empty code for the later items: with 3 items and 2 source codes,
        /// selecting item 2 gives an empty SrcLangCode.
        /// </summary>
        public SimpleTranslateDlg(string[] tranLangCodes, string[] tranLangCodesHangule, string[] srcLangCodes, string[] tgtLangCodes)
        {
            try
            {
                _strTranLangCodes = tranLangCodes ?? new string[0];
                _strSrcLangCodes = srcLangCodes ?? new string[0];
                _strTgtLangCodes = tgtLangCodes ?? new string[0];
                InitializeComponent();

                for (int i = 0; i < _strTranLangCodes.Length; i++)
                {
                    // The display text for item i comes from tranLangCodesHangule[i] when that
                    // entry exists and is non-empty, and from the code otherwise. For example,
                    // codes {"a","b"} with display names {"x"} give the items x and b.
                    bool bHangule = tranLangCodesHangule != null && i < tranLangCodesHangule.Length && !string.IsNullOrEmpty(tranLangCodesHangule[i]);
                    comboBox_LangPair.Items.Add(bHangule ? tranLangCodesHangule[i] : _strTranLangCodes[i]);
                }
                if (comboBox_LangPair.Items.Count > 0)
                {
                    // With no items the index stays -1, and both language codes are empty strings.
                    comboBox_LangPair.SelectedIndex = 0;
                }
                ActiveControl = textBox_SrcText;
            }
            catch (Exception fe)
            {
                // The exception is swallowed and the constructor completes. The dialog may then
                // show with fewer combo items.
                _strErrorMessage = fe.Message;
            }
        }

        private void InitializeComponent()
        {
            Text = "간단 번역";
            ClientSize = new Size(480, 360);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;

            AddControl(new Label(), "label_LangPair", "번역 방향", 12, 15, 80, 20);
            comboBox_LangPair = AddControl(new ComboBox(), "comboBox_LangPair", "", 96, 12, 200, 22);
            comboBox_LangPair.DropDownStyle = ComboBoxStyle.DropDownList;
            AddControl(new Label(), "label_SrcText", "원문", 12, 44, 200, 18);
            textBox_SrcText = AddTextBox("textBox_SrcText", 64, false);
            AddControl(new Label(), "label_TgtText", "번역문", 12, 180, 200, 18);
            textBox_TgtText = AddTextBox("textBox_TgtText", 200, true);
            label_Message = AddControl(new Label(), "label_Message", "", 12, 330, 280, 20);
            Button button_Translate = AddControl(new Button(), "button_Translate", "번역", 302, 326, 80, 26);
            button_Translate.Click += button_Translate_Click;
            Button button_Close = AddControl(new Button(), "button_Close", "닫기", 388, 326, 80, 26);
            button_Close.DialogResult = DialogResult.OK;
            AcceptButton = button_Translate;
            CancelButton = button_Close;
        }

        /// <summary>
        /// The two text boxes share x, width and height and differ only in Y and read-only. Size is
        /// set again after Multiline because a single-line TextBox keeps its height at the font
        /// height. The 110 pixel height only holds once Multiline is on.
        /// </summary>
        private TextBox AddTextBox(string strName, int nY, bool bReadOnly)
        {
            TextBox oTextBox = AddControl(new TextBox(), strName, "", 12, nY, 456, 110);
            oTextBox.Multiline = true;
            oTextBox.ScrollBars = ScrollBars.Vertical;
            oTextBox.Size = new Size(456, 110);
            oTextBox.ReadOnly = bReadOnly;
            if (bReadOnly)
            {
                // A read-only TextBox otherwise paints with the Control background colour. Window
                // keeps the result box looking like the source box.
                oTextBox.BackColor = SystemColors.Window;
            }
            return oTextBox;
        }

        #endregion constructor

        #region property

        //선택된 번역 방향의 원문/번역문 언어코드.
        public string SrcLangCode
        {
            get { return CodeAt(_strSrcLangCodes); }
        }

        public string TgtLangCode
        {
            get { return CodeAt(_strTgtLangCodes); }
        }

        /// <summary>
        /// A selected index of -1, or one past the array's end, gives an empty string instead of
        /// throwing.
        /// </summary>
        private string CodeAt(string[] strCodes)
        {
            int nIndex = comboBox_LangPair.SelectedIndex;
            return (nIndex >= 0 && nIndex < strCodes.Length) ? strCodes[nIndex] : "";
        }

        public string SrcText
        {
            get { return textBox_SrcText.Text; }
            set { textBox_SrcText.Text = value ?? ""; }
        }

        public string TgtText
        {
            get { return textBox_TgtText.Text; }
            // Converts every \r\n and every lone \n to \r\n, which the multiline TextBox needs for
            // line breaks. Collapsing \r\n first stops existing pairs from becoming \r\r\n. Trace:
            // "a\nb\r\nc" becomes "a\nb\nc", then "a\r\nb\r\nc".
            set { textBox_TgtText.Text = (value ?? "").Replace("\r\n", "\n").Replace("\n", "\r\n"); }
        }

        #endregion property

        #region event handler

        private void button_Translate_Click(object sender, EventArgs e)
        {
            bool bTranslate = false;
            try
            {
                // Whitespace-only input counts as empty, and the event is not raised.
                if (SrcText.Trim().Length == 0)
                {
                    label_Message.Text = "번역할 문장을 입력하세요.";
                    textBox_SrcText.Focus();
                    return;
                }

                label_Message.Text = "번역중...";
                textBox_TgtText.Text = "";
                // The handler runs synchronously on the UI thread. Update repaints the label now,
                // so the in-progress text is visible while the handler runs.
                label_Message.Update();
                Cursor = Cursors.WaitCursor;
                if (FireEvent != null)
                {
                    bTranslate = FireEvent(this, EventArgs.Empty);
                }
                // A true result clears the message. TgtText keeps whatever the handler put there.
                label_Message.Text = bTranslate ? "" : "번역하지 못했습니다.";
            }
            catch (Exception fe)
            {
                _strErrorMessage = fe.Message;
                label_Message.Text = "번역하지 못했습니다.";
            }
            finally
            {
                // Runs on every path, including the empty-input return and a handler that throws.
                Cursor = Cursors.Default;
            }
        }

        #endregion event handler
    }
}
