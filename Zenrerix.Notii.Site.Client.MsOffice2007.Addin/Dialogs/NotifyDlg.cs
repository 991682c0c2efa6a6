/*
 * Shows a notice read-only with one OK button, and mirrors a check box into _bCheckedItem for the
 * caller to read after closing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zenrerix.Notii.Site.Client.Dialogs
{
    /// <summary>
    /// 공지사항 창. [_bCheckedItem: 오늘 하루 이 창을 열지 않음]
    /// </summary>
    public class NotifyDlg : DlgBase
    {
        public bool _bCheckedItem = false;

        private string _strErrorMessage = "";
        private TextBox textBox_Info;
        private CheckBox checkBox_CheckedItem;
        private Button button_OK;

        #region constructor

        public NotifyDlg(string strInfo)
        {
            try
            {
                InitializeComponent();
                //TextBox 는 줄바꿈으로 \r\n 이 필요하다.
                textBox_Info.Text = (strInfo ?? "").Replace("\r\n", "\n").Replace('\r', '\n').Replace("\n", "\r\n");
                // After the line ends are normalized ("a\rb\nc" becomes "a\r\nb\r\nc"), the caret
                // is put at the start so no text shows as selected.
                textBox_Info.Select(0, 0);
                ActiveControl = button_OK;
            }
            catch (Exception fe)
            {
                _strErrorMessage = fe.Message;
            }
        }

        /// <summary>
        /// Enter and Esc both press the OK button.
        /// </summary>
        private void InitializeComponent()
        {
            Text = "공지사항";
            ClientSize = new Size(440, 300);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;

            textBox_Info = AddControl(new TextBox(), "textBox_Info", "", 12, 12, 416, 236);
            textBox_Info.Multiline = true;
            textBox_Info.ReadOnly = true;
            textBox_Info.BackColor = SystemColors.Window;
            textBox_Info.ScrollBars = ScrollBars.Vertical;
            textBox_Info.Size = new Size(416, 236);
            checkBox_CheckedItem = AddControl(new CheckBox(), "checkBox_CheckedItem", "오늘 하루 이 창을 열지 않음", 12, 262, 300, 22);
            checkBox_CheckedItem.CheckedChanged += checkBox_CheckedItem_CheckedChanged;
            button_OK = AddControl(new Button(), "button_OK", "확인", 348, 260, 80, 26);
            button_OK.DialogResult = DialogResult.OK;
            AcceptButton = button_OK;
            CancelButton = button_OK;
        }

        #endregion constructor

        #region event handler

        private void checkBox_CheckedItem_CheckedChanged(object sender, EventArgs e)
        {
            _bCheckedItem = checkBox_CheckedItem.Checked;
        }

        #endregion event handler
    }
}
