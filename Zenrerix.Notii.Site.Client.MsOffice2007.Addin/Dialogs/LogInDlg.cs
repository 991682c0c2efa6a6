/*
 * Login form that prefills the email and the save-email box from its constructor. On OK it copies
 * the trimmed email, the password and the box state into the public fields, then closes with
 * DialogResult.OK. Cancel or Esc closes without touching them, so the password field stays empty.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zenrerix.Notii.Site.Client.Dialogs
{
    /// <summary>
    /// 로그인 창. [확인하면 _strEmail, _strPassWord, _bSavedEmail 을 채운다.]
    /// </summary>
    public class LogInDlg : DlgBase
    {
        public string _strEmail = "";
        public string _strPassWord = "";
        public bool _bSavedEmail = false;

        private string _strErrorMessage = "";
        private TextBox textBox_Email;
        private TextBox textBox_PassWord;
        private CheckBox checkBox_SavedEmail;
        private Label label_Message;

        #region constructor

        public LogInDlg(string strEmail, bool bSavedEmail)
        {
            try
            {
                _strEmail = strEmail ?? "";
                _bSavedEmail = bSavedEmail;
                InitializeComponent();
                textBox_Email.Text = _strEmail;
                checkBox_SavedEmail.Checked = _bSavedEmail;
                // Focus goes to the password box when an email is already known.
                ActiveControl = string.IsNullOrEmpty(_strEmail) ? textBox_Email : textBox_PassWord;
            }
            catch (Exception fe)
            {
                _strErrorMessage = fe.Message;
            }
        }

        private void InitializeComponent()
        {
            Text = "로그인";
            ClientSize = new Size(330, 160);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;

            AddControl(new Label(), "label_Email", "이메일", 12, 17, 70, 20);
            textBox_Email = AddControl(new TextBox(), "textBox_Email", "", 86, 14, 232, 22);
            AddControl(new Label(), "label_PassWord", "비밀번호", 12, 47, 70, 20);
            textBox_PassWord = AddControl(new TextBox(), "textBox_PassWord", "", 86, 44, 232, 22);
            textBox_PassWord.UseSystemPasswordChar = true;
            checkBox_SavedEmail = AddControl(new CheckBox(), "checkBox_SavedEmail", "이메일 저장", 86, 72, 232, 22);
            label_Message = AddControl(new Label(), "label_Message", "", 12, 98, 306, 20);
            label_Message.ForeColor = Color.Red;
            Button button_OK = AddControl(new Button(), "button_OK", "로그인", 152, 124, 80, 26);
            button_OK.Click += button_OK_Click;
            Button button_Cancel = AddControl(new Button(), "button_Cancel", "취소", 238, 124, 80, 26);
            button_Cancel.DialogResult = DialogResult.Cancel;
            AcceptButton = button_OK;
            CancelButton = button_Cancel;
        }

        #endregion constructor

        #region event handler

        private void button_OK_Click(object sender, EventArgs e)
        {
            try
            {
                string strEmail = textBox_Email.Text.Trim();
                // The email is checked after trimming and the password as typed. A missing value
                // shows a message and leaves DialogResult unset, so the form stays open.
                if (strEmail.Length == 0 || textBox_PassWord.Text.Length == 0)
                {
                    label_Message.Text = "이메일과 비밀번호를 입력하세요.";
                    return;
                }

                _strEmail = strEmail;
                _strPassWord = textBox_PassWord.Text;
                _bSavedEmail = checkBox_SavedEmail.Checked;
                // Setting DialogResult closes the modal form with OK.
                DialogResult = DialogResult.OK;
            }
            catch (Exception fe)
            {
                _strErrorMessage = fe.Message;
            }
        }

        #endregion event handler
    }
}
