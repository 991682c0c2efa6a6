/*
 * Exercises the Translate client against a server started for each test. The tests cover sign-in
 * and the lists it loads, array and simple translation, the user dictionary, and sign-out.
 * TranslatesEx records each FireEvent_SubString call as "source>target" and can set StopProcess
 * from there. Message boxes the client raises are answered through DialogAnswerer.Run, which
 * returns their texts. One test points the client's private SOAP proxy at a local HttpListener to
 * feed it a handmade reply.
 */
using System;
using System.Collections;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Web.Services.Protocols;
using System.Windows.Forms;
using Xunit;
using Zenrerix.Notii.Site.Client.Translates;

// Translate against the stand-in Notii service (TranServer on port 8741, as App.config names it).
public class TranslateTests : IDisposable
{
    // As the add-in's TranslatesEx: FireEvent_SubString overridden, here recording what it is handed.
    class TranslatesEx : Translate
    {
        public ArrayList alEvents = new ArrayList();
        public bool bStopAtFirst;
        public override void FireEvent_SubString(int nProgressRate, string strSrcText, string strTgtText)
        {
            // StopProcess is set before the event is recorded, so the stopping event still appears
            // in alEvents.
            StopProcess = bStopAtFirst;
            alEvents.Add(strSrcText + ">" + strTgtText);
        }
    }

    /// <summary>
    /// EK is the pair code passed to every user dictionary call.
    /// </summary>
    const string Email = "tester@notii.kr", EK = "EN-US>KO-KR";
    IDisposable _server = TestServer.Start();
    TranslatesEx _tr = new TranslatesEx();
    string _strMessage = "", _strTgt = "";
    /// <summary>
    /// Filled by ref on each ArrayTranslate call, and the assertions after a call see only that
    /// call's results.
    /// </summary>
    ArrayList _alTgt = new ArrayList();

    public void Dispose() { _server.Dispose(); }

    static bool SignIn(Translate tr, string strPassWord = "notii1234", string strEmail = Email)
    {
        string strNotify = "";
        return tr.SignIn(strEmail, strPassWord, ref strNotify);
    }

    Translate.ExitState ArrayTranslate(params string[] strTexts)
    {
        // Always translates from EN-US to KO-KR.
        return _tr.ArrayTranslate("EN-US", "KO-KR", new ArrayList(strTexts), ref _alTgt, ref _strMessage);
    }

    [Fact]
    public void SignIn_FillsLanguagesDictionariesAndNotice()
    {
        string strNotify = "";
        Assert.True(_tr.SignIn(Email, "notii1234", ref strNotify));
        // The lists run in parallel: index 0 is the first direction and index 1 the reverse one.
        Assert.Equal(new[] { EK, "KO-KR>EN-US" }, _tr.TranLangCodes);
        Assert.Equal(new[] { "영한번역", "한영번역" }, _tr.TranLangCodes_Hangule);
        Assert.Equal(new[] { "EN-US", "KO-KR", "KO-KR", "EN-US" }, _tr.SrcLangCodes.Concat(_tr.TgtLangCodes));
        Assert.Equal(new[] { EK, "KO-KR>EN-US" }, _tr.UserDictLangCodes);
        Assert.Equal(new[] { "영한사전", "한영사전" }, _tr.UserDictLangCodes_Hangule);
        // Each dictionary allows 100 words, matching the "/ 100" count label in the ribbon test.
        Assert.Equal(new[] { 100, 100 }, _tr.MaxUserWordCounts);
        Assert.StartsWith("Notii 서비스 점검 안내\r\n2024-01-15\r\n1월 20일", strNotify);
    }

    [Fact]
    public void SignIn_WrongPasswordOrAccount_ShowsServiceMessage()
    {
        bool bSignedIn = true;
        // The non-short-circuit | runs both sign-ins even though the first one fails, which raises
        // two message boxes, each answered OK.
        var texts = DialogAnswerer.Run(() => bSignedIn = SignIn(_tr, "wrong") | SignIn(_tr, "notii1234", "nobody@notii.kr"),
            DialogAnswerer.Press(DialogResult.OK), DialogAnswerer.Press(DialogResult.OK));
        Assert.False(bSignedIn);
        Assert.Equal(Enumerable.Repeat("이메일 또는 비밀번호가 올바르지 않습니다.", 2), texts);
    }

    [Fact]
    public void SignIn_AlreadySignedIn_AsksToEndTheOtherSession()
    {
        var other = new TranslatesEx();
        // Another client holds the account's session first.
        Assert.True(SignIn(other));
        bool bNo = true, bYes = false;
        var texts = DialogAnswerer.Run(() => { bNo = SignIn(_tr); bYes = SignIn(_tr); },
            DialogAnswerer.Press(DialogResult.No), DialogAnswerer.Press(DialogResult.Yes));
        Assert.False(bNo);
        Assert.True(bYes);
        Assert.Equal("이미 다른 곳에서 로그인 중인 계정입니다.\n\n이전 사용자를 강제 종료하시겠습니까?", texts[1]);
        // Ending the other session leaves its client with no login, so its SignOut fails with this
        // message.
        Assert.False(other.SignOut(ref _strMessage));
        Assert.Equal("로그인 정보가 없습니다. 다시 로그인하세요.", _strMessage);
    }

    [Fact]
    public void ArrayTranslate_TranslatesAndAnswersRepeatsFromItsCache()
    {
        Assert.True(SignIn(_tr));
        Assert.Equal(Translate.ExitState.Normal, ArrayTranslate("hello world", "zenrerix", "good morning."));
        Assert.Equal(new[] { "안녕 세계", "zenrerix", "좋은 아침." }, _alTgt.ToArray());    // no word known: the source stays
        // After the three sentences, one more event arrives with an empty source and target.
        Assert.Equal(new[] { "hello world>안녕 세계", "zenrerix>zenrerix", "good morning.>좋은 아침.", ">" }, _tr.alEvents.ToArray());

        // With the server stopped, "good morning." is still answered from the cache, while the
        // uncached "good" ends with Exception and an ErrorMessage.
        _server.Dispose();    // only the cache can answer now
        Assert.Equal(Translate.ExitState.Normal, ArrayTranslate("good morning."));
        Assert.Equal(new[] { "좋은 아침." }, _alTgt.ToArray());
        Assert.Equal(Translate.ExitState.Exception, ArrayTranslate("good"));
        Assert.NotEmpty(_tr.ErrorMessage);
    }

    [Fact]
    public void ArrayTranslate_EmptyEntryFromTheService_KeepsItsSourceInPlace()
    {
        // a service that answers one sentence with an empty entry and another with a bare newline
        using (var listener = new HttpListener())
        {
            // A second local port is used. The callback answers exactly one request and then
            // stops.
            listener.Prefixes.Add("http://127.0.0.1:8742/");
            listener.Start();
            listener.BeginGetContext(ar =>
            {
                HttpListenerContext context = listener.EndGetContext(ar);
                // After a first entry there is one entry per sentence. The second and third
                // sentences get an empty entry and a bare newline.
                byte[] reply = Encoding.UTF8.GetBytes("<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
                    + "<NSentArrayTranslationResponse xmlns=\"http://mobile.zenrerix.com/\"><NSentArrayTranslationResult><string>100\t000\t</string>"
                    + "<string>true\t안녕\n</string><string></string><string>\n</string><string>true\t세계\n</string>"
                    + "</NSentArrayTranslationResult></NSentArrayTranslationResponse></soap:Body></soap:Envelope>");
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.OutputStream.Write(reply, 0, reply.Length);
                context.Response.Close();
            }, null);
            // Reflection retargets the private _TranService proxy, so this test depends on that
            // field name. No sign-in is made here.
            object oTranService = typeof(Translate).GetField("_TranService", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_tr);
            ((SoapHttpClientProtocol)oTranService).Url = "http://127.0.0.1:8742/";
            Assert.Equal(Translate.ExitState.Normal, ArrayTranslate("hello", "zenrerix", "notii", "world"));
            // Both empty entries keep their source text, in its original position.
            Assert.Equal(new[] { "안녕", "zenrerix", "notii", "세계" }, _alTgt.ToArray());
        }
    }

    [Fact]
    public void ArrayTranslate_StopProcess_EndsWithStopProcess()
    {
        Assert.True(SignIn(_tr));
        _tr.bStopAtFirst = true;
        Assert.Equal(Translate.ExitState.StopProcess, ArrayTranslate("hello", "world"));
        // The stop comes after the first sentence. The empty-source event is still raised, and
        // "world" is never sent.
        Assert.Equal(new[] { "hello>안녕", ">" }, _tr.alEvents.ToArray());
    }

    [Fact]
    public void SimpleTranslate_TranslatesOneText()
    {
        Assert.True(SignIn(_tr));
        // This runs in the reverse direction, from KO-KR to EN-US.
        Assert.True(_tr.SimpleTranslate("KO-KR", "EN-US", "좋은 아침, 세계!", ref _strTgt, ref _strMessage));
        Assert.Equal("good morning, world!", _strTgt);
    }

    [Fact]
    public void UserDict_AddChangeDeleteDeleteListAndLoad()
    {
        string strList = "";
        Assert.True(SignIn(_tr));
        Assert.True(_tr.InsertUserWord(EK, "notii", "명사", "노티", ref _strMessage));
        // A second insert of the same spelling is refused, with a message.
        Assert.False(_tr.InsertUserWord(EK, "notii", "명사", "노티", ref _strMessage));
        Assert.Equal("이미 등록된 단어입니다.", _strMessage);
        Assert.True(_tr.ModifyUserWord(EK, "notii", "고유명사", "노티이", ref _strMessage));
        Assert.True(_tr.InsertUserWord(EK, "office", "명사", "오피스", ref _strMessage));
        Assert.True(_tr.LoadUserWordList(EK, ref strList, ref _strMessage));
        // The list is one word per line, with spelling, part of speech and term separated by tabs.
        Assert.Equal("notii\t고유명사\t노티이\noffice\t명사\t오피스", strList);

        Assert.True(_tr.DeleteUserWord(EK, "office", ref _strMessage));
        Assert.False(_tr.DeleteUserWord(EK, "office", ref _strMessage));
        // After the delete, changing the word fails because it no longer exists.
        Assert.False(_tr.ModifyUserWord(EK, "office", "명사", "x", ref _strMessage));
        Assert.Equal("등록되지 않은 단어입니다.", _strMessage);
        Assert.True(_tr.InsertUserWord(EK, "word", "명사", "워드", ref _strMessage));
        // The list delete removes both remaining words and reports how many it removed.
        Assert.True(_tr.DeleteUserWordList(EK, new[] { "notii", "word" }, ref _strMessage));
        Assert.Equal("2개의 단어를 삭제했습니다.", _strMessage);
        Assert.True(_tr.LoadUserWordList(EK, ref strList, ref _strMessage));
        Assert.Equal("", strList);
    }

    [Fact]
    public void UserDict_ChangesTheTranslationWhenUserDictNamesTheAccount()
    {
        Assert.True(SignIn(_tr));
        Assert.True(_tr.InsertUserWord(EK, "hello", "감탄사", "여보세요", ref _strMessage));
        // Naming the signed-in account in UserDict makes translation use its user words. Setting
        // UserDict back to "" gives the service's usual result again.
        _tr.UserDict = Email;
        ArrayTranslate("hello world");
        Assert.Equal(new[] { "여보세요 세계" }, _alTgt.ToArray());
        _tr.UserDict = "";
        Assert.True(_tr.SimpleTranslate("EN-US", "KO-KR", "hello", ref _strTgt, ref _strMessage));
        Assert.Equal("안녕", _strTgt);
    }

    [Fact]
    public void SignOut_EndsTheSession()
    {
        Assert.True(SignIn(_tr));
        Assert.True(_tr.SignOut(ref _strMessage));
        // No answers are queued, and the new client still signs in, because SignOut ended the
        // earlier session.
        DialogAnswerer.Run(() => Assert.True(SignIn(new TranslatesEx())));    // no "already signed in" question
    }
}
