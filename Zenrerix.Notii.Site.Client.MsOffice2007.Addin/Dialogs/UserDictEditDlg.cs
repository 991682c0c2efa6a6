/*
 * A dialog for viewing and editing user dictionaries. The combo picks a dictionary by index into
 * parallel arrays of language codes and word limits. The list view shows that dictionary's words,
 * and the text boxes hold the word to add, change or delete. Every request goes through Fire,
 * which records the running kind in _nFireKind and raises one of five events. Handlers read the
 * public properties and answer by setting FireResults while the event is still running: during a
 * load the text is parsed as the word list, otherwise it is shown as a message. Successful changes
 * reload the list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Zenrerix.Notii.Site.Client.Dialogs
{
    /// <summary>
    /// 사용자 사전 편집 창. [FireResults: 목록 불러오기는 "단어\t품사\t뜻" 줄들, 그 밖에는 서비스 메시지]
    /// </summary>
    public class UserDictEditDlg : DlgBase
    {
        /// <summary>
        /// Fire reports false when no handler is attached, when the handler throws, or when it
        /// returns false.
        /// </summary>
        public delegate bool FireEventHandler(object sender, EventArgs e);

        /// <summary>
        /// Tells the FireResults setter how to treat incoming text. The value is None outside a
        /// Fire call.
        /// </summary>
        private enum FireKind { None, LoadWordList, Change }

        private string _strErrorMessage = "";
        private string _strFireResults = "";
        private FireKind _nFireKind = FireKind.None;
        /// <summary>
        /// Setting the first combo item in the constructor raises SelectedIndexChanged. This flag
        /// keeps that from loading the list before OnLoad.
        /// </summary>
        private bool _bLoaded = false;
        private string[] _strUserDictLangCodes;
        /// <summary>
        /// Read by the same index as _strUserDictLangCodes. A missing or non-positive entry makes
        /// the count label show the count alone.
        /// </summary>
        private int[] _nMaxUserWordCounts;
        private ComboBox comboBox_UserDict;
        private Label label_Count;
        private ListView listView_Words;
        private TextBox textBox_Spell;
        private TextBox textBox_Pumsa;
        private TextBox textBox_Term;
        private Label label_Message;

        #region event

        public event FireEventHandler FireEvent_LoadWordList;
        public event FireEventHandler FireEvent_InsertWord;
        public event FireEventHandler FireEvent_ModifyWord;
        public event FireEventHandler FireEvent_DeleteWord;
        public event FireEventHandler FireEvent_DeleteWordList;

        #endregion event

        #region constructor

        /// <summary>
        /// userDictLangCodes decides how many dictionaries appear. userDictLangCodesHangule gives
        /// the display name for each index and falls back to the code when an entry is missing or
        /// empty.
        /// </summary>
        public UserDictEditDlg(string[] userDictLangCodes, string[] userDictLangCodesHangule, int[] maxUserWordCounts)
        {
            try
            {
                _strUserDictLangCodes = userDictLangCodes ?? new string[0];
                _nMaxUserWordCounts = maxUserWordCounts ?? new int[0];
                InitializeComponent();

                for (int i = 0; i < _strUserDictLangCodes.Length; i++)
                {
                    bool bHangule = userDictLangCodesHangule != null && i < userDictLangCodesHangule.Length && !string.IsNullOrEmpty(userDictLangCodesHangule[i]);
                    comboBox_UserDict.Items.Add(bHangule ? userDictLangCodesHangule[i] : _strUserDictLangCodes[i]);
                }
                if (comboBox_UserDict.Items.Count > 0)
                {
                    comboBox_UserDict.SelectedIndex = 0;
                }
                // The count label shows 0, or "0 / max", until OnLoad loads the list.
                SetCount(0);
                ActiveControl = textBox_Spell;
            }
            catch (Exception fe)
            {
                _strErrorMessage = fe.Message;
            }
        }

        private void InitializeComponent()
        {
            Text = "사용자 사전";
            ClientSize = new Size(560, 400);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;

            AddControl(new Label(), "label_UserDict", "사전", 12, 15, 50, 20);
            comboBox_UserDict = AddControl(new ComboBox(), "comboBox_UserDict", "", 66, 12, 200, 22);
            comboBox_UserDict.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBox_UserDict.SelectedIndexChanged += comboBox_UserDict_SelectedIndexChanged;
            label_Count = AddControl(new Label(), "label_Count", "", 398, 15, 150, 20);
            label_Count.TextAlign = ContentAlignment.TopRight;

            listView_Words = AddControl(new ListView(), "listView_Words", "", 12, 42, 536, 250);
            listView_Words.View = View.Details;
            listView_Words.CheckBoxes = true;
            listView_Words.FullRowSelect = true;
            listView_Words.MultiSelect = false;
            listView_Words.HideSelection = false;
            listView_Words.Columns.Add("단어", 160);
            listView_Words.Columns.Add("품사", 80);
            listView_Words.Columns.Add("뜻", 270);
            listView_Words.SelectedIndexChanged += listView_Words_SelectedIndexChanged;

            AddControl(new Label(), "label_Spell", "단어", 12, 305, 36, 20);
            textBox_Spell = AddControl(new TextBox(), "textBox_Spell", "", 50, 302, 150, 22);
            AddControl(new Label(), "label_Pumsa", "품사", 210, 305, 36, 20);
            textBox_Pumsa = AddControl(new TextBox(), "textBox_Pumsa", "", 248, 302, 70, 22);
            AddControl(new Label(), "label_Term", "뜻", 328, 305, 24, 20);
            textBox_Term = AddControl(new TextBox(), "textBox_Term", "", 354, 302, 194, 22);

            AddButton("button_Insert", "추가", 12).Click += button_Insert_Click;
            AddButton("button_Modify", "수정", 98).Click += button_Modify_Click;
            AddButton("button_Delete", "삭제", 184).Click += button_Delete_Click;
            AddButton("button_DeleteList", "선택 삭제", 270).Click += button_DeleteList_Click;
            Button button_Close = AddButton("button_Close", "닫기", 468);
            button_Close.DialogResult = DialogResult.OK;
            CancelButton = button_Close;

            label_Message = AddControl(new Label(), "label_Message", "", 12, 372, 536, 20);
            label_Message.ForeColor = Color.Blue;
            label_Message.AutoEllipsis = true;
        }

        private Button AddButton(string strName, string strText, int nX)
        {
            // All action buttons sit on one row at y=336; only their x differs.
            return AddControl(new Button(), strName, strText, nX, 336, 80, 26);
        }

        #endregion constructor

        #region property

        public string UserDictLangCode
        {
            get
            {
                int nIndex = comboBox_UserDict.SelectedIndex;
                // An index of -1 or past the array's end gives an empty code.
                return (nIndex >= 0 && nIndex < _strUserDictLangCodes.Length) ? _strUserDictLangCodes[nIndex] : "";
            }
        }

        public string UserSpell
        {
            // The getters trim, so whitespace-only input counts as empty in CheckSpell. The
            // setters store text as given, with null as empty.
            get { return textBox_Spell.Text.Trim(); }
            set { textBox_Spell.Text = value ?? ""; }
        }

        public string UserPumsa
        {
            get { return textBox_Pumsa.Text.Trim(); }
            set { textBox_Pumsa.Text = value ?? ""; }
        }

        public string UserTerm
        {
            get { return textBox_Term.Text.Trim(); }
            set { textBox_Term.Text = value ?? ""; }
        }

        //체크된 단어들.
        public string[] UserSpellList
        {
            get
            {
                List<string> lstSpells = new List<string>();
                // The check boxes decide which words are listed, not the row selection.
                foreach (ListViewItem oItem in listView_Words.Items)
                {
                    if (oItem.Checked)
                    {
                        lstSpells.Add(oItem.Text);
                    }
                }
                return lstSpells.ToArray();
            }
        }

        //처리 결과. [목록을 불러오는 중이면 단어 목록, 아니면 서비스 메시지]
        public string FireResults
        {
            get { return _strFireResults; }
            set
            {
                _strFireResults = value ?? "";
                // The setter decides by _nFireKind. Text set from outside a running Fire call,
                // including after it returns, always goes to the message label.
                if (_nFireKind == FireKind.LoadWordList)
                {
                    SetWordList(_strFireResults);
                }
                else
                {
                    label_Message.Text = _strFireResults.Trim();
                }
            }
        }

        #endregion property

        #region private method

        private void SetCount(int nCount)
        {
            int nIndex = comboBox_UserDict.SelectedIndex;
            // A limit of 100 with 7 words shows "7 / 100". A limit of 0, or no entry for the
            // index, shows "7".
            int nMax = (nIndex >= 0 && nIndex < _nMaxUserWordCounts.Length) ? _nMaxUserWordCounts[nIndex] : 0;
            label_Count.Text = nMax > 0 ? string.Format("{0} / {1}", nCount, nMax) : nCount.ToString();
        }

        private void SetWordList(string strWordList)
        {
            try
            {
                listView_Words.BeginUpdate();
                listView_Words.Items.Clear();
                // Lines are split on \n with a trailing \r dropped, so \n and \r\n endings both
                // work, and blank lines are skipped. Each line splits into at most three tab
                // fields, so tabs inside the meaning stay. "apple\tn\tfruit\tred" gives apple, n
                // and "fruit\tred". Missing fields become empty.
                foreach (string strLine in strWordList.Split('\n'))
                {
                    string strWord = strLine.TrimEnd('\r');
                    if (strWord.Trim().Length == 0)
                    {
                        continue;
                    }
                    string[] strFields = strWord.Split(new char[] { '\t' }, 3);
                    listView_Words.Items.Add(new ListViewItem(new string[] { strFields[0], strFields.Length > 1 ? strFields[1] : "", strFields.Length > 2 ? strFields[2] : "" }));
                }
            }
            catch (Exception fe)
            {
                _strErrorMessage = fe.Message;
            }
            finally
            {
                // EndUpdate always follows BeginUpdate, and the count is refreshed even when
                // parsing throws.
                listView_Words.EndUpdate();
                SetCount(listView_Words.Items.Count);
            }
        }

        private bool Fire(FireKind nKind, FireEventHandler oHandler)
        {
            bool bRun = false;
            // Set before the handler runs so that FireResults assignments made inside it are
            // routed correctly. It is reset in finally so later assignments show as messages.
            _nFireKind = nKind;
            try
            {
                Cursor = Cursors.WaitCursor;
                if (oHandler != null)
                {
                    bRun = oHandler(this, EventArgs.Empty);
                }
            }
            catch (Exception fe)
            {
                _strErrorMessage = fe.Message;
            }
            finally
            {
                _nFireKind = FireKind.None;
                Cursor = Cursors.Default;
            }
            return bRun;
        }

        private void LoadWordList()
        {
            listView_Words.Items.Clear();
            SetCount(0);
            // Fails when there is no handler or it returns false or throws. The list then stays
            // empty, with count 0.
            if (!Fire(FireKind.LoadWordList, FireEvent_LoadWordList))
            {
                label_Message.Text = "단어 목록을 불러오지 못했습니다.";
            }
        }

        //추가/수정/삭제 이벤트를 발생시키고 성공하면 목록을 다시 불러온다.
        private bool FireChange(FireEventHandler oHandler, string strDone)
        {
            // The label is cleared so a message set through FireResults during the handler can be
            // detected. The generic success or failure text is used only when the label stayed
            // empty.
            label_Message.Text = "";
            bool bRun = Fire(FireKind.Change, oHandler);
            if (label_Message.Text.Length == 0)
            {
                label_Message.Text = bRun ? strDone : "처리하지 못했습니다.";
            }
            if (bRun)
            {
                // Reloading rebuilds the list and drops all check marks. A failed reload
                // overwrites the message with the load error.
                LoadWordList();
            }
            return bRun;
        }

        private bool CheckSpell()
        {
            if (UserSpell.Length == 0)
            {
                label_Message.Text = "단어를 입력하세요.";
                textBox_Spell.Focus();
                return false;
            }
            return true;
        }

        #endregion private method

        #region event handler

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // OnLoad runs when the form is first shown. From then on, combo changes reload the
            // list.
            _bLoaded = true;
            LoadWordList();
        }

        private void comboBox_UserDict_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_bLoaded)
            {
                label_Message.Text = "";
                LoadWordList();
            }
        }

        private void listView_Words_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Selecting a row copies it into the edit boxes, which Modify and Delete read. Losing
            // the selection leaves the boxes unchanged.
            if (listView_Words.SelectedItems.Count > 0)
            {
                ListViewItem oItem = listView_Words.SelectedItems[0];
                UserSpell = oItem.SubItems[0].Text;
                UserPumsa = oItem.SubItems.Count > 1 ? oItem.SubItems[1].Text : "";
                UserTerm = oItem.SubItems.Count > 2 ? oItem.SubItems[2].Text : "";
            }
        }

        private void button_Insert_Click(object sender, EventArgs e)
        {
            if (CheckSpell())
            {
                FireChange(FireEvent_InsertWord, "추가되었습니다.");
            }
        }

        private void button_Modify_Click(object sender, EventArgs e)
        {
            if (CheckSpell())
            {
                FireChange(FireEvent_ModifyWord, "수정되었습니다.");
            }
        }

        private void button_Delete_Click(object sender, EventArgs e)
        {
            // The && skips FireChange when the spell is empty. The edit boxes are cleared only
            // after a successful delete.
            if (CheckSpell() && FireChange(FireEvent_DeleteWord, "삭제되었습니다."))
            {
                UserSpell = UserPumsa = UserTerm = "";
            }
        }

        private void button_DeleteList_Click(object sender, EventArgs e)
        {
            // Checks the checked rows, not the edit boxes.
            if (UserSpellList.Length == 0)
            {
                label_Message.Text = "선택된 단어가 없습니다.";
                return;
            }
            FireChange(FireEvent_DeleteWordList, "삭제되었습니다.");
        }

        #endregion event handler
    }
}
