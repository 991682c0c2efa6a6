/*
 * Options form with two check boxes set from the constructor. UsedUserDict and OutSrcAndTgt read
 * and write the boxes directly, with no backing field, so they return whatever the boxes show when
 * read. OK and Cancel only set DialogResult.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zenrerix.Notii.Site.Client.Dialogs
{
    /// <summary>
    /// 옵션 창.
    /// </summary>
    public class OptionDlg : DlgBase
    {
        private string _strErrorMessage = "";
        private CheckBox checkBox_UsedUserDict;
        private CheckBox checkBox_OutSrcAndTgt;

        #region constructor

        public OptionDlg(bool bUsedUserDict, bool bOutSrcAndTgt)
        {
            try
            {
                InitializeComponent();
                checkBox_UsedUserDict.Checked = bUsedUserDict;
                checkBox_OutSrcAndTgt.Checked = bOutSrcAndTgt;
            }
            catch (Exception fe)
            {
                _strErrorMessage = fe.Message;
            }
        }

        private void InitializeComponent()
        {
            Text = "옵션";
            ClientSize = new Size(300, 110);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;

            checkBox_UsedUserDict = AddControl(new CheckBox(), "checkBox_UsedUserDict", "사용자 사전 사용", 16, 14, 270, 22);
            checkBox_OutSrcAndTgt = AddControl(new CheckBox(), "checkBox_OutSrcAndTgt", "원문과 번역문 함께 출력", 16, 42, 270, 22);
            Button button_OK = AddControl(new Button(), "button_OK", "확인", 124, 76, 80, 26);
            button_OK.DialogResult = DialogResult.OK;
            Button button_Cancel = AddControl(new Button(), "button_Cancel", "취소", 210, 76, 80, 26);
            button_Cancel.DialogResult = DialogResult.Cancel;
            AcceptButton = button_OK;
            CancelButton = button_Cancel;
        }

        #endregion constructor

        #region property

        //사용자 사전 사용.
        public bool UsedUserDict
        {
            // Cancel does not undo box changes, so the caller must check DialogResult before
            // keeping these values.
            get { return checkBox_UsedUserDict.Checked; }
            set { checkBox_UsedUserDict.Checked = value; }
        }

        //원문과 번역문 함께 출력.
        public bool OutSrcAndTgt
        {
            get { return checkBox_OutSrcAndTgt.Checked; }
            set { checkBox_OutSrcAndTgt.Checked = value; }
        }

        #endregion property
    }
}
