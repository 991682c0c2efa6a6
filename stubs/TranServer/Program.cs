// Stand-in for the Notii web service (TranService and UserDictService, SOAP 1.1 document/literal)
// that Translate's proxies call. Accounts, the notice and word lists come from the .txt files beside it.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace TranServer
{
    public class Program : IDisposable
    {
        #region Fields
        private static readonly XNamespace _xnSoap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace _xnNotii = "http://mobile.zenrerix.com/";
        private const int _nMaxWordCount = 100;
        private HttpListener _listener = new HttpListener();
        private Dictionary<string, string> _dicAccounts;                                  //email -> password
        private string _strNotice;                                                        //title\tdate\tbody
        private Dictionary<string, Dictionary<string, string>> _dicWordLists = new Dictionary<string, Dictionary<string, string>>();  //EN-US>KO-KR -> words
        private Dictionary<string, string> _dicSessions = new Dictionary<string, string>();                  //authId -> email
        private Dictionary<string, List<string[]>> _dicUserDicts = new Dictionary<string, List<string[]>>(); //email|langCode -> spell,pumsa,mean
        #endregion

        #region Start / Stop
        public static void Main(string[] args)
        {
            int nPort = args.Length > 0 ? int.Parse(args[0]) : 8731;
            Start(nPort);
            Console.WriteLine("TranServer: http://127.0.0.1:{0}/ (Ctrl+C to stop)", nPort);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Listens on 127.0.0.1:nPort in the background until Dispose.
        /// </summary>
        public static Program Start(int nPort)
        {
            Program server = new Program(AppDomain.CurrentDomain.BaseDirectory);
            server._listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", nPort));
            server._listener.Start();
            new Thread(server.Listen) { IsBackground = true }.Start();
            return server;
        }

        private Program(string strDir)
        {
            _dicAccounts = ReadPairs(Path.Combine(strDir, "accounts.txt"));
            _strNotice = File.ReadAllText(Path.Combine(strDir, "notice.txt"), Encoding.UTF8).Trim();
            foreach (string strFile in Directory.GetFiles(strDir, "words.*.txt").OrderBy(s => s))
            {
                _dicWordLists[Path.GetFileName(strFile).Split('.')[1].Replace('_', '>')] = ReadPairs(strFile);
            }
        }

        private static Dictionary<string, string> ReadPairs(string strFile)
        {
            return File.ReadAllLines(strFile, Encoding.UTF8).Select(s => s.Split('\t')).Where(s => s.Length == 2)
                .ToDictionary(s => s[0], s => s[1], StringComparer.OrdinalIgnoreCase);
        }

        public void Dispose()
        {
            if (_listener.IsListening) _listener.Close();
        }
        #endregion

        #region SOAP
        private void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = _listener.GetContext(); }
                catch { return; }
                try
                {
                    XElement xeCall = XDocument.Load(ctx.Request.InputStream).Root.Element(_xnSoap + "Body").Elements().First();
                    Func<string, string> Arg = s => (string)xeCall.Element(_xnNotii + s) ?? "";
                    object oResult = Call(xeCall.Name.LocalName, Arg, xeCall.Element(_xnNotii + "srcTexts") ?? xeCall.Element(_xnNotii + "spells"));
                    XElement xeResult = new XElement(_xnNotii + xeCall.Name.LocalName + "Result",
                        oResult is string[] ? ((string[])oResult).Select(s => new XElement(_xnNotii + "string", s)) : oResult);
                    XDocument xdReply = new XDocument(new XElement(_xnSoap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", _xnSoap),
                        new XElement(_xnSoap + "Body", new XElement(_xnNotii + xeCall.Name.LocalName + "Response", xeResult))));
                    byte[] byReply = Encoding.UTF8.GetBytes(xdReply.ToString(SaveOptions.DisableFormatting));
                    ctx.Response.ContentType = "text/xml; charset=utf-8";
                    ctx.Response.KeepAlive = false;
                    ctx.Response.OutputStream.Write(byReply, 0, byReply.Length);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex);
                    // A failing call gets status 500 with an empty body in this stub. A SOAP 1.1
                    // service reports such a failure as a soap:Fault element in the body of the
                    // 500 response.
                    ctx.Response.StatusCode = 500;
                }
                ctx.Response.Close();
            }
        }

        private object Call(string strMethod, Func<string, string> Arg, XElement xeList)
        {
            string[] strList = xeList == null ? new string[0] : xeList.Elements().Select(x => (string)x).ToArray();
            if (strMethod == "SignIn") return SignIn(Arg("email"), Arg("password"));
            if (strMethod == "CompulsorySignOut")
            {
                foreach (string strAuthId in _dicSessions.Where(p => p.Value == Arg("email")).Select(p => p.Key).ToList()) _dicSessions.Remove(strAuthId);
                return "100\t000\t이전 사용자의 접속을 종료했습니다.";
            }
            string strEmail;
            if (!_dicSessions.TryGetValue(Arg("authId"), out strEmail))
            {
                string strError = "200\t009\t로그인 정보가 없습니다. 다시 로그인하세요.";
                return strMethod.EndsWith("List") || strMethod.Contains("Array") ? (object)new[] { strError } : strError;
            }
            if (strMethod == "SignOut")
            {
                _dicSessions.Remove(Arg("authId"));
                return "100\t000\t로그아웃했습니다.";
            }
            string strLangPair = Arg("srcLang") + ">" + Arg("tgtLang");
            if (strMethod == "NSentArrayTranslation")
            {
                return new[] { "100\t000\t" }.Concat(strList.Select(s => "true\t" + TranslateText(strLangPair, s, Arg("userDict")))).ToArray();
            }
            if (strMethod == "NSentTranslation") return "100\t000\t" + TranslateText(strLangPair, Arg("srcText"), Arg("userDict"));
            return UserDictCall(strMethod, GetUserDict(strEmail, Arg("langCode")), Arg, strList);
        }
        #endregion

        #region TranService
        private string[] SignIn(string strEmail, string strPassWord)
        {
            string strKnown;
            if (!_dicAccounts.TryGetValue(strEmail, out strKnown) || strKnown != strPassWord)
            {
                return new[] { "200\t001\t이메일 또는 비밀번호가 올바르지 않습니다." };
            }
            if (_dicSessions.ContainsValue(strEmail))
            {
                return new[] { "100\t004\t이미 다른 곳에서 로그인 중인 계정입니다." };
            }
            string strAuthId = Guid.NewGuid().ToString("N");
            _dicSessions[strAuthId] = strEmail;
            return new[] { "100\t000\t" + strAuthId, string.Join("\t", _dicWordLists.Keys),
                string.Join("\t", _dicWordLists.Keys.Select(s => s + ">" + _nMaxWordCount)), _strNotice };
        }

        private string TranslateText(string strLangPair, string strText, string strUserEmail)
        {
            List<string[]> userDict = strUserEmail == "" ? new List<string[]>() : GetUserDict(strUserEmail, strLangPair);
            Dictionary<string, string> dicWords;
            _dicWordLists.TryGetValue(strLangPair, out dicWords);
            return string.Join(" ", strText.Split(' ').Select(strWord =>
            {
                string strCore = strWord.TrimEnd('.', ',', '!', '?'), strMean;
                string[] strUserWord = userDict.FirstOrDefault(w => string.Equals(w[0], strCore, StringComparison.OrdinalIgnoreCase));
                if (strUserWord != null) strMean = strUserWord[2];
                else if (dicWords == null || !dicWords.TryGetValue(strCore, out strMean)) return strWord;
                return strMean + strWord.Substring(strCore.Length);
            }));
        }
        #endregion

        #region UserDictService
        private List<string[]> GetUserDict(string strEmail, string strLangCode)
        {
            string strKey = strEmail.ToLower() + "|" + strLangCode;
            if (!_dicUserDicts.ContainsKey(strKey)) _dicUserDicts[strKey] = new List<string[]>();
            return _dicUserDicts[strKey];
        }

        private object UserDictCall(string strMethod, List<string[]> userDict, Func<string, string> Arg, string[] strSpells)
        {
            string[] strWord = userDict.FirstOrDefault(w => w[0] == Arg("spell"));
            switch (strMethod)
            {
                case "GetAllWordList":
                    return new[] { "100\t000\t" + userDict.Count, Compress(string.Join("\n", userDict.Select(w => string.Join("\t", w)))) };
                case "InsertWord":
                    if (strWord != null) return "200\t001\t이미 등록된 단어입니다.";
                    if (userDict.Count >= _nMaxWordCount) return "200\t002\t단어장이 가득 찼습니다.";
                    userDict.Add(new[] { Arg("spell"), Arg("pumsa"), Arg("mean") });
                    return "100\t000\t단어를 추가했습니다.";
                case "DeleteWordList":
                    int nCount = userDict.RemoveAll(w => strSpells.Contains(w[0]));
                    return new[] { "100\t000\t" + nCount + "개의 단어를 삭제했습니다." };
            }
            if (strWord == null) return "200\t003\t등록되지 않은 단어입니다.";
            if (strMethod == "EditWord")
            {
                strWord[1] = Arg("pumsa");
                strWord[2] = Arg("mean");
                return "100\t000\t단어를 수정했습니다.";
            }
            userDict.Remove(strWord);
            return "100\t000\t단어를 삭제했습니다.";
        }

        //Translate.Decompress reads it: 4-byte length of the UTF-8 text, then its gzip, in base64.
        private static string Compress(string strText)
        {
            byte[] byText = Encoding.UTF8.GetBytes(strText);
            using (MemoryStream ms = new MemoryStream())
            {
                ms.Write(BitConverter.GetBytes(byText.Length), 0, 4);
                using (GZipStream gz = new GZipStream(ms, CompressionMode.Compress, true)) gz.Write(byText, 0, byText.Length);
                return Convert.ToBase64String(ms.ToArray());
            }
        }
        #endregion
    }
}
