/*
 * Drives the add-in end to end through a RibbonForm host. Each test writes a text file, opens it
 * as a Word, Excel or PowerPoint document, and signs in from the ribbon. It then clicks ribbon
 * items and answers each modal dialog in turn with a Func<Form, bool> handed to
 * DialogAnswerer.Run. Run returns the dialog texts the tests compare. Results are read back from
 * the file the host saved. Every test instance starts its own server and clears the registry
 * subtree in its constructor, so remembered login data does not carry from one test to the next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using OfficeHost;
using Xunit;

// The add-in's jobs through Connect as the stand-in Office program joins it: its ribbon clicked,
// its dialogs answered here, the stand-in Notii service (TranServer) behind it.
public class ConnectTests : IDisposable
{
    /// <summary>
    /// The add-in stores the remembered login email under this key, in the value "Email", as the
    /// login test reads it back.
    /// </summary>
    const string RegistryKey = @"Software\ZENRERIX\Notii\MsOffice2007\Addin";
    /// <summary>
    /// xUnit builds a new instance for each test, so each test starts its own server and Dispose
    /// stops it.
    /// </summary>
    IDisposable _oServer = TestServer.Start();
    /// <summary>
    /// Each instance gets a fresh temp directory with a fixed file name inside it. Dispose removes
    /// the directory found through GetDirectoryName.
    /// </summary>
    string _strFile = Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "connect-" + Guid.NewGuid().ToString("N"))).FullName, "doc.txt");
    /// <summary>
    /// Stays null until Open. A test that closes the host itself sets it back to null, so Dispose
    /// does not close it a second time.
    /// </summary>
    RibbonForm _oHost;

    public ConnectTests()
    {
        // Passing false makes a missing key no error. Clearing the key means the login dialog
        // starts without a saved email.
        Registry.CurrentUser.DeleteSubKeyTree(RegistryKey, false);
    }

    public void Dispose()
    {
        // The host is closed before the server stops, so the sign-out done on disconnection can
        // still reach the server.
        if (_oHost != null)
            _oHost.Close();
        _oServer.Dispose();
        Directory.Delete(Path.GetDirectoryName(_strFile), true);
    }

    void Open(string strKind, string strText)
    {
        // The text has to be on disk before OfficeDocument.Open reads it as the given kind.
        File.WriteAllText(_strFile, strText);
        _oHost = new RibbonForm(OfficeDocument.Open(strKind, _strFile));
        _oHost.Show();
    }

    ToolStripItem Item(string strId)
    {
        ToolStripItemCollection oItems = _oHost.Controls.OfType<ToolStrip>().Single().Items;
        // Searches the top-level items plus the drop-down items of the single split button. Single
        // throws when a name is missing or appears twice, so a renamed control fails the test
        // here.
        return oItems.Cast<ToolStripItem>().Concat(oItems.OfType<ToolStripSplitButton>().Single().DropDownItems.Cast<ToolStripItem>()).Single(o => o.Name == strId);
    }

    List<string> Click(string strId, params Func<Form, bool>[] answers)
    {
        // The click runs inside DialogAnswerer.Run, so each modal dialog it raises is answered by
        // the next entry of answers.
        return DialogAnswerer.Run(() =>
        {
            ToolStripItem oItem = Item(strId);
            // A split button's PerformButtonClick runs its button part rather than opening its
            // drop-down.
            if (oItem is ToolStripSplitButton)
                ((ToolStripSplitButton)oItem).PerformButtonClick();
            else
                oItem.PerformClick();
        }, answers);
    }

    static T Find<T>(Form oForm, string strName) where T : Control
    {
        // Searches nested containers too. Single demands exactly one control with that name.
        return (T)oForm.Controls.Find(strName, true).Single();
    }

    // Fills a dialog, then presses one of its buttons.
    static Func<Form, bool> Fill(Action<Form> fill, string strButton = "button_OK")
    {
        // The fields are filled before the button press, so the dialog reads the test's values
        // when it handles the click.
        return f => { fill(f); Find<Button>(f, strButton).PerformClick(); return true; };
    }

    static readonly Func<Form, bool> OK = DialogAnswerer.Press(DialogResult.OK);

    static Func<Form, bool> LogInAnswer(string strPassWord, bool bSaveEmail)
    {
        return Fill(f =>
        {
            Find<TextBox>(f, "textBox_Email").Text = "tester@notii.kr";
            Find<TextBox>(f, "textBox_PassWord").Text = strPassWord;
            Find<CheckBox>(f, "checkBox_SavedEmail").Checked = bSaveEmail;
        });
    }

    void LogIn()
    {
        // The second answer presses OK on the notice dialog without touching it, so LogIn expects
        // that dialog to appear.
        Click("button_LogIn", LogInAnswer("notii1234", false), Fill(f => { })); //the day's notice
    }

    /// <summary>
    /// nRangeType selects radioButton_RangeType1 to 4; these tests use 1 for everything, 3 for the
    /// current page and 4 for a page range.
    /// </summary>
    static Func<Form, bool> Range(int nRangeType, int nStart = 0, int nEnd = 0)
    {
        return Fill(f =>
        {
            Find<RadioButton>(f, "radioButton_RangeType" + nRangeType).Checked = true;
            // The page boxes are set only when nEnd > 0, so Range(1) and Range(3) keep the
            // dialog's own page values.
            if (nEnd > 0)
            {
                Find<NumericUpDown>(f, "numericUpDown_EndPage").Value = nEnd;
                Find<NumericUpDown>(f, "numericUpDown_StartPage").Value = nStart;
            }
        });
    }

    // The document's text after the action, as the host saved it.
    string Translate(Func<Form, bool> range)
    {
        // Exactly two dialogs must appear: the range dialog, answered by range, and the completion
        // message, answered with OK.
        Assert.Equal(new[] { "번역 영역", "완료" }, Click("button_Translate", range, OK));
        return File.ReadAllText(_strFile);
    }

    [Fact]
    public void Ribbon_NamesEachControl_EnabledOnlyAfterLogIn()
    {
        Open("word", "hello\n");
        // Before login these items are disabled. The second argument names the failing item in the
        // message.
        foreach (string strId in new[] { "button_SimpleTranslate", "button_UserDict", "button_Option", "button_Reserved", "checkBox_EKTranslate", "checkBox_KETranslate" })
            Assert.False(Item(strId).Enabled, strId);
        Assert.False(Item("button_Translate").Enabled);
        Assert.Equal("로그인", Item("button_LogIn").Text);

        LogIn();
        Assert.Equal("로그아웃", Item("button_LogIn").Text);
        // After login the first direction is checked by default. Only the two language pairs
        // sign-in returns are shown, so the third direction stays hidden.
        Assert.True(Item("button_Translate").Enabled && Item("button_Option").Enabled && Item("checkBox_EKTranslate").Available);
        Assert.True(((ToolStripMenuItem)Item("checkBox_EKTranslate")).Checked);
        Assert.False(Item("checkBox_CKTranslate").Available);
    }

    [Fact]
    public void LogIn_RemembersEmail_ShowsNoticeOnceADay_LogOut()
    {
        Open("word", "hello\n");
        // The first login saves the email and ticks the notice dialog's checkbox before OK.
        Assert.Equal(new[] { "로그인", "공지사항" }, Click("button_LogIn", LogInAnswer("notii1234", true), Fill(f => Find<CheckBox>(f, "checkBox_CheckedItem").Checked = true)));
        Assert.Equal("tester@notii.kr", Registry.CurrentUser.OpenSubKey(RegistryKey).GetValue("Email"));

        // The same button now logs out and shows a single confirmation message.
        Assert.Equal(new[] { "로그아웃이 정상적으로 처리되었습니다." }, Click("button_LogIn", OK));
        Assert.Equal("로그인", Item("button_LogIn").Text);

        string strEmail = null;
        // The login dialog is reopened, and the email it shows prefilled is captured before the
        // password is typed.
        List<string> texts = Click("button_LogIn", Fill(f =>
        {
            strEmail = Find<TextBox>(f, "textBox_Email").Text;
            Find<TextBox>(f, "textBox_PassWord").Text = "notii1234";
        }), OK);
        Assert.Equal("tester@notii.kr", strEmail);
        // The second dialog is now the success message rather than the notice, because the notice
        // was ticked earlier.
        Assert.Equal("로그인이 정상적으로 처리되었습니다.", texts[1]); //no notice again today

        _oHost.Close(); //OnDisconnection signs out: the account signs in again without being asked
        _oHost = null;
        string strNotify = "";
        // A fresh client signs in inside DialogAnswerer.Run with no answers queued. Its success
        // shows that the host's session ended when the host closed.
        DialogAnswerer.Run(() => Assert.True(new Zenrerix.Notii.Site.Client.Translates.Translate().SignIn("tester@notii.kr", "notii1234", ref strNotify)));
    }

    [Fact]
    public void LogIn_WrongPassword_ShowsServiceMessage()
    {
        Open("word", "hello\n");
        // With a wrong password, the second dialog carries the service's message, and the ribbon
        // stays in its logged-out state.
        List<string> texts = Click("button_LogIn", LogInAnswer("wrong", false), OK);
        Assert.Equal("이메일 또는 비밀번호가 올바르지 않습니다.", texts[1]);
        Assert.Equal("로그인", Item("button_LogIn").Text);
        Assert.False(Item("button_Translate").Enabled);
    }

    [Fact]
    public void TranslateWord_EntireDocument_ReplacesEachParagraph()
    {
        // \f marks a page break. The break's own line is kept while every text paragraph is
        // replaced.
        Open("word", "hello world\ngood morning\n\f\ntranslation\n");
        LogIn();
        Assert.Equal("안녕 세계\n좋은 아침\n\f\n번역\n", Translate(Range(1)));
    }

    [Fact]
    public void TranslateWord_CurrentPageAndPages_FollowTheCaretAndBounds()
    {
        Open("word", "hello\n\f\nworld\n\f\ngood\n");
        LogIn();
        // The host shows the document in its single TextBox. Placing the caret inside "world"
        // makes page 2 the current page.
        TextBox oView = _oHost.Controls.OfType<TextBox>().Single();
        oView.Select(oView.Text.IndexOf("world"), 0);
        Assert.Equal("hello\n\f\n세계\n\f\ngood\n", Translate(Range(3)));
        // Pages 2 to 3: page 2 already holds its translation, page 3's "good" changes, and page 1
        // stays in English.
        Assert.Equal("hello\n\f\n세계\n\f\n좋은\n", Translate(Range(4, 2, 3)));
    }

    [Fact]
    public void Direction_KETranslate_TranslatesKoreanToEnglish()
    {
        Open("word", "안녕 세계\n");
        LogIn();
        // Checking one direction unchecks the other, so the two act as a choice of one.
        Click("checkBox_KETranslate");
        Assert.True(((ToolStripMenuItem)Item("checkBox_KETranslate")).Checked);
        Assert.False(((ToolStripMenuItem)Item("checkBox_EKTranslate")).Checked);
        Assert.Equal("hello world\n", Translate(Range(1)));
    }

    [Fact]
    public void TranslateExcel_EntireWorkbook_ReplacesTextCells()
    {
        // \t separates cells. The number cell and the formula cell are left alone, and only the
        // text cells are translated.
        Open("excel", "hello\t42\n\f\ngood morning\t=A1\n");
        LogIn();
        Assert.Equal("안녕\t42\n\f\n좋은 아침\t=A1\n", Translate(Range(1)));
    }

    [Fact]
    public void TranslatePowerPoint_SlideRange_ReplacesShapeText()
    {
        Open("powerpoint", "hello\n\f\ngood morning\nworld\n");
        LogIn();
        // Range(4, 2, 2) covers slide 2 only, so each of its lines is replaced while slide 1 keeps
        // its text.
        Assert.Equal("hello\n\f\n좋은 아침\n세계\n", Translate(Range(4, 2, 2)));
    }

    [Fact]
    public void StopButtonOrCloseBox_EndsTheTranslation_LeavingTheDocument()
    {
        Open("word", "hello\nworld\n");
        LogIn();
        // Reflection reaches the host's private Connect and its progress dialog. The test depends
        // on the field names _oConnect and _TranslateDlg.
        object oConnect = typeof(RibbonForm).GetField("_oConnect", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_oHost);
        Form oTranslateDlg = (Form)oConnect.GetType().GetField("_TranslateDlg", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(oConnect);
        bool bCloseBox = false;
        // Whenever the progress dialog becomes visible, the first run presses Stop and the second
        // closes the form directly. Both runs must end with the same message.
        oTranslateDlg.VisibleChanged += (s, e) =>
        {
            if (oTranslateDlg.Visible && bCloseBox) oTranslateDlg.Close();
            else if (oTranslateDlg.Visible) Find<Button>(oTranslateDlg, "button_Stop").PerformClick();
        };
        Assert.Equal(new[] { "번역 영역", "중지 버튼을 눌렀습니다." }, Click("button_Translate", Range(1), OK));
        bCloseBox = true;
        Assert.Equal(new[] { "번역 영역", "중지 버튼을 눌렀습니다." }, Click("button_Translate", Range(1), OK));
        // Neither way of stopping changes the saved document.
        Assert.Equal("hello\nworld\n", File.ReadAllText(_strFile));
    }

    [Fact]
    public void SimpleTranslate_TranslatesTheTypedText()
    {
        Open("word", "hello\n");
        LogIn();
        string strTgtText = null;
        Click("button_SimpleTranslate", Fill(f =>
        {
            // Index 1 selects the second language pair, the direction that turns the Korean input
            // into English here.
            Find<ComboBox>(f, "comboBox_LangPair").SelectedIndex = 1;
            Find<TextBox>(f, "textBox_SrcText").Text = "좋은 아침";
            // The dialog's translate button is pressed inside the fill, and the result is read
            // before button_Close ends the dialog.
            Find<Button>(f, "button_Translate").PerformClick();
            strTgtText = Find<TextBox>(f, "textBox_TgtText").Text;
        }, "button_Close"));
        Assert.Equal("good morning", strTgtText);
    }

    [Fact]
    public void UserDict_AddChangeDeleteWords_ListsThemAgainstTheMaximum()
    {
        Open("word", "hello\n");
        LogIn();
        var lstCounts = new List<string>();
        var lstWords = new List<string>();
        Click("button_UserDict", Fill(f =>
        {
            ListView oList = Find<ListView>(f, "listView_Words");
            // Each press fills spelling, part of speech and term, clicks the button, and records
            // the count label.
            Action<string, string> Press = (strButton, strSpell) =>
            {
                Find<TextBox>(f, "textBox_Spell").Text = strSpell;
                Find<TextBox>(f, "textBox_Pumsa").Text = "명사";
                Find<TextBox>(f, "textBox_Term").Text = strSpell + "뜻";
                Find<Button>(f, strButton).PerformClick();
                lstCounts.Add(Find<Label>(f, "label_Count").Text);
            };
            Press("button_Insert", "apple");
            Press("button_Insert", "pear");
            Press("button_Insert", "plum");
            Press("button_Insert", "plum"); //already there: the service refuses
            Press("button_Modify", "apple");
            // Column 2 holds the term, which the modify step rewrote for "apple".
            lstWords.Add(oList.Items[0].SubItems[2].Text);
            Press("button_Delete", "apple");
            // The two remaining words are checked and removed with a single list delete.
            oList.Items[0].Checked = oList.Items[1].Checked = true;
            Find<Button>(f, "button_DeleteList").PerformClick();
            lstCounts.Add(Find<Label>(f, "label_Count").Text);
        }, "button_Close"));
        // Trace: three inserts give 1, 2, 3; the refused duplicate and the modify leave 3;
        // deleting apple gives 2; the list delete gives 0. The maximum of 100 matches what sign-in
        // reports.
        Assert.Equal(new[] { "1 / 100", "2 / 100", "3 / 100", "3 / 100", "3 / 100", "2 / 100", "0 / 100" }, lstCounts);
        Assert.Equal("apple뜻", lstWords[0]);
    }

    [Fact]
    public void Options_UserDictAndSourceWithTranslation_ShapeTheOutput()
    {
        Open("word", "hello apple\n");
        LogIn();
        Click("button_UserDict", Fill(f =>
        {
            Find<TextBox>(f, "textBox_Spell").Text = "apple";
            Find<TextBox>(f, "textBox_Term").Text = "사과";
            Find<Button>(f, "button_Insert").PerformClick();
        }, "button_Close"));
        Click("button_Option", Fill(f =>
        {
            Find<CheckBox>(f, "checkBox_UsedUserDict").Checked = true;
            Find<CheckBox>(f, "checkBox_OutSrcAndTgt").Checked = true;
        }));
        // With both options on, the source line is kept and followed by its translation, which
        // uses the user's term for "apple".
        Assert.Equal("hello apple\n안녕 사과\n", Translate(Range(1)));
    }
}
