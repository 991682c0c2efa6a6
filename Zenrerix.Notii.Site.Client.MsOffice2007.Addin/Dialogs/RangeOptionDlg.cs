/*
 * Dialog for choosing the scan range. It shows one radio button per range type, numbered from 1,
 * and two number boxes for start and end that are enabled only with the fourth choice. The labels
 * depend on the application name passed to the constructor, and the form's height grows with their
 * count. The number boxes are limited to the constructor's start and end, and their ValueChanged
 * handlers keep end at or above start.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zenrerix.Notii.Site.Client.Dialogs
{
    /// <summary>
    /// 번역 영역 설정 창. [RangeType: 1-전체 2-선택 영역 3-현재 페이지/시트/슬라이드 4-시작~끝 5-단락(Word)]
    /// </summary>
    public class RangeOptionDlg : DlgBase
    {
        private string _strErrorMessage = "";
        private RadioButton[] _rbRangeTypes;
        private NumericUpDown numericUpDown_StartPage;
        private NumericUpDown numericUpDown_EndPage;

        #region constructor

        public RangeOptionDlg(string strOfficeName, int nStartPage, int nEndPage)
        {
            try
            {
                string[] strRangeNames;
                // Names are compared in lower case. Any name other than the Excel or PowerPoint
                // one gives the document labels with a fifth, paragraph choice.
                switch ((strOfficeName ?? "").ToLower())
                {
                    case "microsoft excel":
                        strRangeNames = new string[] { "전체 시트", "선택 영역", "현재 시트", "시트" };
                        break;
                    case "microsoft powerpoint":
                        strRangeNames = new string[] { "전체 슬라이드", "선택 영역", "현재 슬라이드", "슬라이드" };
                        break;
                    default:
                        strRangeNames = new string[] { "전체 문서", "선택 영역", "현재 페이지", "페이지", "단락" };
                        break;
                }
                // Raising the end to the start keeps each number box's minimum at or below its
                // maximum.
                if (nEndPage < nStartPage)
                {
                    nEndPage = nStartPage;
                }
                InitializeComponent(strRangeNames, nStartPage, nEndPage);
            }
            catch (Exception fe)
            {
                _strErrorMessage = fe.Message;
            }
        }

        /// <summary>
        /// Height is 58 + 28 per choice + 40, which gives 210 for four choices and 238 for five.
        /// Each radio row is 28 pixels below the last, and the fourth row is narrower to leave room
        /// for the number boxes. The ValueChanged handlers are attached only after the initial
        /// values are set. EnablePages runs last, once all controls exist.
        /// </summary>
        private void InitializeComponent(string[] strRangeNames, int nStartPage, int nEndPage)
        {
            int nCount = strRangeNames.Length;
            Text = "번역 영역";
            ClientSize = new Size(300, 58 + nCount * 28 + 40);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;

            GroupBox oGroup = AddControl(new GroupBox(), this, "groupBox_RangeType", "번역 영역", 12, 8, 276, 28 + nCount * 28);
            _rbRangeTypes = new RadioButton[nCount];
            for (int i = 0; i < nCount; i++)
            {
                _rbRangeTypes[i] = AddControl(new RadioButton(), oGroup, "radioButton_RangeType" + (i + 1), strRangeNames[i], 14, 22 + i * 28, i == 3 ? 90 : 240, 24);
                _rbRangeTypes[i].CheckedChanged += radioButton_RangeType_CheckedChanged;
                if (i == 3)
                {
                    numericUpDown_StartPage = AddNumeric(oGroup, "numericUpDown_StartPage", 108, 22 + i * 28, nStartPage, nEndPage, nStartPage);
                    AddControl(new Label(), oGroup, "label_Tilde", "~", 172, 26 + i * 28, 16, 20);
                    numericUpDown_EndPage = AddNumeric(oGroup, "numericUpDown_EndPage", 190, 22 + i * 28, nStartPage, nEndPage, nEndPage);
                }
            }

            Button button_OK = AddControl(new Button(), this, "button_OK", "확인", 122, ClientSize.Height - 36, 80, 26);
            button_OK.DialogResult = DialogResult.OK;
            Button button_Cancel = AddControl(new Button(), this, "button_Cancel", "취소", 208, ClientSize.Height - 36, 80, 26);
            button_Cancel.DialogResult = DialogResult.Cancel;
            AcceptButton = button_OK;
            CancelButton = button_Cancel;

            _rbRangeTypes[0].Checked = true;
            numericUpDown_StartPage.ValueChanged += numericUpDown_StartPage_ValueChanged;
            numericUpDown_EndPage.ValueChanged += numericUpDown_EndPage_ValueChanged;
            EnablePages();
        }

        /// <summary>
        /// Value is set after Minimum and Maximum so it is checked against the final range;
        /// NumericUpDown throws when Value falls outside it.
        /// </summary>
        private NumericUpDown AddNumeric(Control oParent, string strName, int nX, int nY, int nMin, int nMax, int nValue)
        {
            NumericUpDown oNumeric = AddControl(new NumericUpDown(), oParent, strName, "", nX, nY, 60, 22);
            oNumeric.Minimum = nMin;
            oNumeric.Maximum = nMax;
            oNumeric.Value = nValue;
            return oNumeric;
        }

        #endregion constructor

        #region property

        //선택된 영역 종류 (1부터).
        public int RangeType
        {
            // Returns the first checked choice plus one, or 1 when none is checked.
            get
            {
                for (int i = 0; i < _rbRangeTypes.Length; i++)
                {
                    if (_rbRangeTypes[i].Checked)
                    {
                        return i + 1;
                    }
                }
                return 1;
            }
            set
            {
                // Out-of-range values are ignored and leave the current choice.
                if (value >= 1 && value <= _rbRangeTypes.Length)
                {
                    _rbRangeTypes[value - 1].Checked = true;
                }
            }
        }

        public int StartPage
        {
            get { return (int)numericUpDown_StartPage.Value; }
            set { SetValue(numericUpDown_StartPage, value); }
        }

        public int EndPage
        {
            get { return (int)numericUpDown_EndPage.Value; }
            set { SetValue(numericUpDown_EndPage, value); }
        }

        private void SetValue(NumericUpDown oNumeric, decimal nValue)
        {
            // Clamps into Minimum..Maximum; with limits 1..10, setting 15 gives 10 and setting 0
            // gives 1.
            oNumeric.Value = Math.Max(oNumeric.Minimum, Math.Min(oNumeric.Maximum, nValue));
        }

        #endregion property

        #region event handler

        private void EnablePages()
        {
            // The length check guards lists shorter than four choices; the numbers apply only to
            // the fourth one.
            bool bPages = _rbRangeTypes.Length > 3 && _rbRangeTypes[3].Checked;
            numericUpDown_StartPage.Enabled = bPages;
            numericUpDown_EndPage.Enabled = bPages;
        }

        private void radioButton_RangeType_CheckedChanged(object sender, EventArgs e)
        {
            EnablePages();
        }

        //끝 >= 시작
        private void numericUpDown_StartPage_ValueChanged(object sender, EventArgs e)
        {
            // Raising start from 3 to 7 with end at 5 pushes end to 7; the end handler then finds
            // no conflict.
            if (numericUpDown_EndPage.Value < numericUpDown_StartPage.Value)
            {
                numericUpDown_EndPage.Value = numericUpDown_StartPage.Value;
            }
        }

        private void numericUpDown_EndPage_ValueChanged(object sender, EventArgs e)
        {
            // Mirror of the start rule: lowering end below start pulls start down to it.
            if (numericUpDown_StartPage.Value > numericUpDown_EndPage.Value)
            {
                numericUpDown_StartPage.Value = numericUpDown_EndPage.Value;
            }
        }

        #endregion event handler
    }
}
