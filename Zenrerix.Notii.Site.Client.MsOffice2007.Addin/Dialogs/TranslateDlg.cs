/*
 * A modeless progress window meant to be shown and hidden repeatedly rather than recreated. A
 * close by the user only hides it. Callers drive it through SetProgressbarRate and SetLabelText.
 * Each time it becomes visible, both are reset to 0 and empty. The stop button, Esc through
 * CancelButton, and a user close all raise FireEvent, whose result is ignored here.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zenrerix.Notii.Site.Client.Dialogs
{
    /// <summary>
    /// 번역 진행 창. [모달리스, 같은 인스턴스를 계속 보였다 숨긴다. 닫기(X)는 숨김.]
    /// </summary>
    public class TranslateDlg : DlgBase
    {
        /// <summary>
        /// Nothing in this class reads the bool result.
        /// </summary>
        public delegate bool FireEventHandler(object sender, EventArgs e);

        private string _strErrorMessage = "";
        private Label label_Text;
        private ProgressBar progressBar_Rate;

        #region event

        //중지 버튼을 누를 때 (사용자가 창을 닫을 때도) 발생.
        public event FireEventHandler FireEvent;

        #endregion event

        #region constructor

        public TranslateDlg()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            Text = "번역";
            ClientSize = new Size(440, 104);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;

            label_Text = AddControl(new Label(), "label_Text", "", 12, 12, 416, 20);
            label_Text.AutoEllipsis = true;
            progressBar_Rate = AddControl(new ProgressBar(), "progressBar_Rate", "", 12, 38, 416, 22);
            Button button_Stop = AddControl(new Button(), "button_Stop", "중지", 348, 68, 80, 26);
            button_Stop.Click += button_Stop_Click;
            CancelButton = button_Stop;

            VisibleChanged += TranslateDlg_VisibleChanged;
            FormClosing += TranslateDlg_FormClosing;
        }

        #endregion constructor

        #region public method

        //진행률 (0~100) 설정.
        public void SetProgressbarRate(int nRate)
        {
            try
            {
                // ProgressBar.Value throws outside Minimum..Maximum, which are the default 0..100
                // here. Clamping makes 120 show as 100 and -5 as 0.
                progressBar_Rate.Value = Math.Max(0, Math.Min(100, nRate));
            }
            catch (Exception fe)
            {
                _strErrorMessage = fe.Message;
            }
        }

        //진행 메시지 설정. [한 줄로 보인다.]
        public void SetLabelText(string strText)
        {
            try
            {
                // Carriage returns, line feeds and tabs become spaces so the text stays on the
                // single label row, and AutoEllipsis cuts what does not fit. For example, "a\r\nb"
                // shows as "a  b" with two spaces.
                label_Text.Text = (strText ?? "").Replace('\r', ' ').Replace('\n', ' ').Replace('\t', ' ');
            }
            catch (Exception fe)
            {
                _strErrorMessage = fe.Message;
            }
        }

        #endregion public method

        #region event handler

        private void TranslateDlg_VisibleChanged(object sender, EventArgs e)
        {
            // Resets only on becoming visible, so a reused instance starts from zero. Hiding keeps
            // the last values.
            if (Visible)
            {
                SetProgressbarRate(0);
                SetLabelText("");
            }
        }

        private void TranslateDlg_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only user closes such as the title-bar X or Alt+F4 are turned into a hide. Closes
            // from code, from Windows shutdown or from an owner closing proceed normally.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                //다시 보여주기 위해 닫지 않고 숨긴다. 진행 중인 번역은 중지 버튼처럼 멈춘다.
                e.Cancel = true;
                Hide();
                button_Stop_Click(sender, e);
            }
        }

        private void button_Stop_Click(object sender, EventArgs e)
        {
            try
            {
                if (FireEvent != null)
                {
                    // The result is ignored. A throwing handler is caught, so the hide path still
                    // completes.
                    FireEvent(this, EventArgs.Empty);
                }
            }
            catch (Exception fe)
            {
                _strErrorMessage = fe.Message;
            }
        }

        #endregion event handler
    }
}
