/*
 * Wraps two remote web-service proxies so a desktop client can sign in, translate text in batches
 * or one sentence at a time, and maintain a user dictionary. SignIn must succeed first: it stores
 * the auth ID that every later call sends, and it fills the parallel language-code arrays from the
 * server's reply. ArrayTranslate splits its input into cached and uncached sentences and sends the
 * uncached ones in batches. It reports progress through the overridable FireEvent_SubString hook,
 * then merges results back in input order while filling a bounded first-in, first-out cache. Most
 * methods catch exceptions, store the message in ErrorMessage and signal failure through a bool or
 * ExitState; server replies are tab-separated strings whose first two fields are status codes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Windows.Forms;
using Zenrerix.Notii.Site.Client.Translates.Com.Zenrerix.Mobile.TranService;
using Zenrerix.Notii.Site.Client.Translates.Com.Zenrerix.Mobile.UserDictService;

namespace Zenrerix.Notii.Site.Client.Translates
{
    public class Translate
    {
        /// <summary>
        /// Holds the message of the last caught exception; ArrayTranslate clears it at the start of
        /// each run, while other methods only overwrite it.
        /// </summary>
        private string _strErrorMessage = "";
        /// <summary>
        /// Proxy for the sign-in, sign-out and translation calls, created with the object and
        /// reused for every request.
        /// </summary>
        private TranService _TranService = new TranService();
        /// <summary>
        /// Proxy for the user dictionary calls; each call passes _strAuthID, which stays empty
        /// until SignIn succeeds.
        /// </summary>
        private UserDictService _UserDictService = new UserDictService();

        //로그인 정보.
        private string _strEmail = "";
        /// <summary>
        /// Session token taken from the third field of a successful sign-in reply; SignOut clears
        /// it on success.
        /// </summary>
        private string _strAuthID = "";

        //번역 처리 관련변수.
        private string _strSrcLangCode = "";
        /// <summary>
        /// Language pair of the current ArrayTranslate run, kept in fields so the private batch
        /// overload can read it without parameters.
        /// </summary>
        private string _strTgtLangCode = "";
        /// <summary>
        /// Stop flag, 1 when StopProcess was set true; the batch and merge loops check it after
        /// each sentence and break out.
        /// </summary>
        private int _nStopProcess = 0;
        /// <summary>
        /// Largest number of sentences sent in one NSentArrayTranslation call; 75 sentences go out
        /// as batches of 30, 30 and 15.
        /// </summary>
        private int _nMaxTranslateCount = 30;
        /// <summary>
        /// Maps a source sentence to its translation; only non-empty translations that differ from
        /// their source are stored.
        /// </summary>
        private Hashtable _htCache = new Hashtable();
        /// <summary>
        /// Cache keys in insertion order, so index 0 is always the oldest entry and is the one
        /// evicted when the cache is full.
        /// </summary>
        private ArrayList _alCacheKeys = new ArrayList();
        /// <summary>
        /// Cache capacity; SetCacheTranslate drops the oldest key when the count reaches this
        /// value.
        /// </summary>
        private int _nMaxCacheCount = 5000;

        /// <summary>
        /// Filled by SignIn_SetTranInfo; index i here lines up with index i of the three arrays
        /// that follow.
        /// </summary>
        private string[] _strTranLangCodes;			//지원되는 번역언어 코드. [당장 사용할 곳은 없지만 다양한 번역을 제공할 경우를 대비해.]
        private string[] _strTranLangCodes_Hangule;	//지원되는 번역언어 이름. [한글로 표시]
        private string[] _strSrcLangCodes;			//지원되는 원문 언어코드.
        private string[] _strTgtLangCodes; 			//지원되는 번역문 언어코드.
        /// <summary>
        /// Filled by SignIn_SetUserDictInfo as "SRC&gt;TGT" strings; index i lines up with the name
        /// array and the word-limit array below.
        /// </summary>
        private string[] _strUserDictLangCodes;		//지원되는 언어사전코드.
        private string[] _strUserDictLangCodes_Hangule; //지원되는 언어사전 이름. [한글로 표시]
        private int[] _nMaxUserWordCounts;			//단어장별로 입력할 수 있는 단어 갯수.
        /// <summary>
        /// Dictionary selector sent with every translation request; while it is non-empty,
        /// ArrayTranslate bypasses the cache and sends every sentence to the service.
        /// </summary>
        private string _strUserDict = "";

        /// <summary>
        /// Passed unchanged to NSentTranslation in SimpleTranslate; no method in this class assigns
        /// it.
        /// </summary>
        private string _strCompress = "0";

        /// <summary>
        /// Outcome of an ArrayTranslate run: Normal on completion, Exception when a caught error
        /// set it, StopProcess when the stop flag was raised.
        /// </summary>
        public enum ExitState
        {
            Normal = 0,
            Exception = 1,
            StopProcess = 2
        }

        /// <summary>
        /// Shared by the public ArrayTranslate and its helpers. The helpers set Exception on a
        /// caught error so the public method can return it, even though they only return bool.
        /// </summary>
        ExitState _exitState;
        public string ErrorMessage
        {
            get { return _strErrorMessage; }
        }

        public bool StopProcess
        {
            // Setting true asks a running ArrayTranslate to stop after the current sentence; each
            // new run resets the flag to 0, so a stop set before the call has no effect.
            set { _nStopProcess = value?1:0; }
        }

        ///<summary>
        ///SubString 함수에 대한 이벤트 처리 함수.
        ///</summary>
        public virtual void FireEvent_SubString(int nProgressRate, string strSrcText, string strTgtText)
        {
        }

        //지원되는 원문 언어코드.
        public string[] SrcLangCodes
        {
            get { return _strSrcLangCodes; }
        }

        //지원되는 번역문 언어코드.
        public string[] TgtLangCodes
        {
            get { return _strTgtLangCodes; }
        }

        //지원되는 번역언어 코드.
        public string[] TranLangCodes
        {
            get { return _strTranLangCodes; }
        }

        //지원되는 번역언어 이름. [한글로 표시]
        public string[] TranLangCodes_Hangule
        {
            get { return _strTranLangCodes_Hangule; }
        }


        //지원되는 언어사전코드.
        public string[] UserDictLangCodes
        {
            get { return _strUserDictLangCodes; }
        }

        //지원되는 언어사전 이름. [한글로 표시]
        public string[] UserDictLangCodes_Hangule
        {
            get { return _strUserDictLangCodes_Hangule; }
        }

        //단어장입력할수있는단어갯수.
        public int[] MaxUserWordCounts
        {
            get { return _nMaxUserWordCounts; }
        }

        //사전종류.
        public string UserDict
        {
            get { return _strUserDict; }
            // Changing this switches ArrayTranslate between the cached and uncached paths on its
            // next call.
            set { _strUserDict = value; }
        }


        /// <summary>
        /// 로그인.
        /// ["100","000"] - 로그인에 성공.
        /// ["100","004"] - 이미 한 계정으로 로그인 중.[이때, 강제로 로그인을 시도할 것인지 다시 한번 물어봐야 함.]
        /// 그 외 - 서버가 보낸 메시지를 표시.
        /// </summary>
        /// <param name="strEmail"></param>
        /// <param name="strPassWord"></param>
        /// <param name="strNotifyMessage"></param>
        /// <returns></returns>
        public bool SignIn(string strEmail, string strPassWord, ref string strNotifyMessage)
        {
            bool bResult = false;

            string[] strSignInInfos = null;
            string[] strResult = null;
            try
            {
                // The reply is an array. Element 0 carries the status code, the sub-code and
                // either the auth ID or a message; elements 1 to 3 carry translation pairs,
                // dictionary info and notices.
                strSignInInfos = _TranService.SignIn(strEmail, strPassWord);
                strResult = strSignInInfos[0].Split('\t');
                // "100" with "000" means success; only in this branch are the language arrays
                // filled and the notice text built.
                if (strResult[0] == "100" && strResult[1] == "000")
                {
                    _strEmail = strEmail;
                    _strAuthID = strResult[2];

                    //번역 정보.
                    SignIn_SetTranInfo(strSignInInfos[1]);

                    //단어장 정보.
                    SignIn_SetUserDictInfo(strSignInInfos[2]);

                    //알림 정보.
                    SignIn_SetNotifyInfo(strSignInInfos[3], ref strNotifyMessage);
                    bResult = true;
                }
                else if (strResult[0] == "100" && strResult[1] == "004")
                {
                    // Sub-code "004" means the account already has a session, so the user is asked
                    // whether to end it.
                    string strNotify = strResult[2];
                    strNotify += "\n\n이전 사용자를 강제 종료하시겠습니까?";
                    if (System.Windows.Forms.MessageBox.Show(strNotify, "로그인", MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        // After forcing the other session out, the method calls itself to retry;
                        // if the server answers "004" again, the user is asked again, so the
                        // recursion continues only while they keep choosing Yes.
                        _TranService.CompulsorySignOut(strEmail);
                        bResult = SignIn(strEmail, strPassWord, ref strNotifyMessage);
                    }
                }
                else
                {
                    // Any other reply shows the server's third field in a message box, and SignIn
                    // returns false.
                    MessageBox.Show(strResult[2]);
                }

            }
            catch (System.Exception ex)
            {
                // Errors from the service call or from indexing a reply with too few fields land
                // here, and SignIn returns false.
                _strErrorMessage = ex.Message;
            }

            return bResult;
        }

        /// <summary>
        /// 로그인정보에서 SupportedLangCodes 정보를 파싱하여 저장.[100.001]
        /// </summary>
        /// <param name="strInfo"></param>
        /// <returns></returns>
        private bool SignIn_SetTranInfo(string strInfo)
        {
            bool bResult = false;
            string[] strLangInfos = null;
            string[] strLangInfo = null;
            int nLength = 0;
            try
            {
                // strInfo is a tab-separated list of pairs such as "EN-US>KO-KR"; each pair fills
                // one index of four parallel arrays, so two pairs give arrays of length 2.
                strLangInfos = strInfo.Split('\t');
                nLength = strLangInfos.GetLength(0);
                _strTranLangCodes = new string[nLength];
                _strTranLangCodes_Hangule = new string[nLength];
                _strSrcLangCodes = new string[nLength];
                _strTgtLangCodes = new string[nLength];
                for (int i = 0; i < nLength; i++)
                {
                    _strTranLangCodes[i] = strLangInfos[i];
                    // Known pairs get a Korean display name; any other pair is displayed by its
                    // raw code.
                    if (strLangInfos[i].ToUpper() == "EN-US>KO-KR")
                    {
                        _strTranLangCodes_Hangule[i] = "영한번역";
                    }
                    else if (strLangInfos[i] == "KO-KR>EN-US")
                    {
                        _strTranLangCodes_Hangule[i] = "한영번역";
                    }
                    else
                    {
                        _strTranLangCodes_Hangule[i] = _strTranLangCodes[i];
                    }
                    // The part before '>' becomes the source code and the part after it the target
                    // code, so "KO-KR>EN-US" yields "KO-KR" and "EN-US".
                    strLangInfo = strLangInfos[i].Split('>');
                    _strSrcLangCodes[i] = strLangInfo[0];
                    _strTgtLangCodes[i] = strLangInfo[1];
                }

            }
            catch (System.Exception ex)
            {
                // If parsing throws, the arrays keep whatever entries were filled before the
                // failing index, and later entries stay null.
                _strErrorMessage = ex.Message;
            }

            return bResult;
        }

        /// <summary>
        /// 로그인정보에서 단어장 정보를 파싱하여 저장.[200.001]
        /// </summary>
        /// <param name="strInfo"></param>
        /// <returns></returns>
        private bool SignIn_SetUserDictInfo(string strInfo)
        {
            bool bResult = false;
            string[] strUserDictInfos = null;
            string[] strUserDictInfo = null;
            int nLength = 0;
            try
            {
                // Each tab-separated entry has three '>'-separated fields: source code, target
                // code and word limit. For example, "EN-US>KO-KR>500" gives code "EN-US>KO-KR" and
                // limit 500.
                strUserDictInfos = strInfo.Split('\t');
                nLength = strUserDictInfos.GetLength(0);
                _strUserDictLangCodes = new string[nLength];
                _strUserDictLangCodes_Hangule = new string[nLength];
                _nMaxUserWordCounts = new int[nLength];
                for (int i = 0; i < nLength; i++)
                {
                    strUserDictInfo = strUserDictInfos[i].Split('>');
                    _strUserDictLangCodes[i] = strUserDictInfo[0] + ">" + strUserDictInfo[1];
                    // Both codes are upper-cased before comparing, so "en-us>ko-kr" also gets the
                    // Korean dictionary name.
                    if (strUserDictInfo[0].ToUpper() == "EN-US" && strUserDictInfo[1].ToUpper() == "KO-KR")
                    {
                        _strUserDictLangCodes_Hangule[i] = "영한사전";
                    }
                    else if (strUserDictInfo[0].ToUpper() == "KO-KR" && strUserDictInfo[1].ToUpper() == "EN-US")
                    {
                        _strUserDictLangCodes_Hangule[i] = "한영사전";
                    }
                    else
                    {
                        _strUserDictLangCodes_Hangule[i] = _strUserDictLangCodes[i];
                    }
                    // Int32.Parse throws on a non-numeric limit; the exception is caught below,
                    // and later indices stay unset.
                    _nMaxUserWordCounts[i] = Int32.Parse(strUserDictInfo[2]);
                }

            }
            catch (System.Exception ex)
            {
                _strErrorMessage = ex.Message;
            }

            return bResult;
        }

        /// <summary>
        /// 로그인정보에서 Notify 정보를 파싱하여 저장.[300.001]
        /// </summary>
        /// <param name="strInfo"></param>
        /// <param name="strNotifyMessage"></param>
        /// <returns></returns>
        private bool SignIn_SetNotifyInfo(string strInfo, ref string strNotifyMessage)
        {
            bool bResult = false;
            // Cleared first so a missing notice leaves the caller with an empty string instead of
            // an earlier value.
            strNotifyMessage = "";

            string[] strNotifyInfos = null;
            int nLength = 0;
            try
            {
                // A null or empty section means there are no notices, and the method returns false
                // at once.
                if (string.IsNullOrEmpty(strInfo))
                {
                    return bResult;
                }
                strNotifyInfos = strInfo.Split('\t');
                nLength = strNotifyInfos.GetLength(0);
                // Fields come in groups of three; each group becomes three lines followed by a
                // blank line. After trimming, "A\tB\tC\tD\tE\tF" becomes
                // "A\r\nB\r\nC\r\n\r\nD\r\nE\r\nF".
                for (int i = 0; i < nLength; i += 3)
                {
                    strNotifyMessage += strNotifyInfos[i];
                    strNotifyMessage += "\r\n";
                    strNotifyMessage += strNotifyInfos[1 + i];
                    strNotifyMessage += "\r\n";
                    strNotifyMessage += strNotifyInfos[2 + i];
                    strNotifyMessage += "\r\n\r\n";
                }
                // Trim removes the trailing line breaks left by the last group.
                strNotifyMessage = strNotifyMessage.Trim();
                // True is returned only when some visible text remains after trimming.
                if (!string.IsNullOrEmpty(strNotifyMessage))
                {
                    bResult = true;
                }

            }
            catch (System.Exception ex)
            {
                _strErrorMessage = ex.Message;
            }

            return bResult;
        }

        /// <summary>
        /// 로그아웃.
        /// </summary>
        /// <param name="strMessage"></param>
        /// <returns></returns>
        public bool SignOut(ref string strMessage)
        {
            bool bResult = false;
            strMessage = "";
            string strResult = "";
            string[] strResults = null;
            try
            {
                // Sends the stored auth ID; the reply is tab-separated, and only its first field
                // decides success.
                strResult = _TranService.SignOut(_strAuthID);
                strResults = strResult.Split('\t');
                if (strResults[0] == "100")
                {
                    // With the token cleared, later calls send an empty auth ID until the next
                    // SignIn.
                    _strAuthID = "";
                    bResult = true;
                }
                else
                {
                    // On failure, the third field holds the server's message for the caller.
                    strMessage = strResults[2];
                }
            }
            catch (System.Exception ex)
            {
                _strErrorMessage = ex.Message;
            }

            return bResult;
        }


        /// <summary>
        /// 병렬 구문 번역.
        /// 번역텍스트를 배열로 넘김.
        /// </summary>
        /// <param name="strSrcLangCode"></param>
        /// <param name="strTgtLangCode"></param>
        /// <param name="alSrcTexts"></param>
        /// <param name="alTgtTexts"></param>
        /// <param name="strMessage"></param>
        /// <returns></returns>
        public ExitState ArrayTranslate(string strSrcLangCode, string strTgtLangCode, ArrayList alSrcTexts, ref ArrayList alTgtTexts, ref string strMessage)
        {
            // Resets the error text, stop flag and exit state so each run starts fresh; results
            // from a previous run are also cleared from alTgtTexts.
            _strErrorMessage = "";
            _nStopProcess = 0;
            _exitState = ExitState.Normal;

            alTgtTexts.Clear();
            strMessage = "";
            // Stored in fields because the private overload reads them instead of taking
            // parameters.
            _strSrcLangCode = strSrcLangCode;
            _strTgtLangCode = strTgtLangCode;

            ArrayList alSubSrcTexts = new ArrayList();
            ArrayList alSubTgtTexts = new ArrayList();
            bool bResult = false;
            try
            {
                //외부사전을 사용하지 않을 때만.
                if (string.IsNullOrEmpty(_strUserDict))
                {
                    // Runs three steps: take cached translations and gather the misses in order,
                    // translate only the misses, then merge them back into their empty slots and
                    // cache the new ones. A false from any step skips the rest.
                    bResult = GetCacheTranslate(alSrcTexts, ref alTgtTexts, ref alSubSrcTexts);
                    if (bResult)
                    {
                        bResult = ArrayTranslate(alSubSrcTexts, ref alSubTgtTexts);
                        if (bResult)
                        {
                            bResult = SetCacheTranslate(alSrcTexts, ref alTgtTexts, ref alSubSrcTexts, ref alSubTgtTexts);
                        }
                    }
                }
                else
                {
                    // With a user dictionary set, every sentence goes to the service and the cache
                    // is neither read nor written; the outcome is carried by the stop flag and
                    // _exitState rather than the returned bool.
                    ArrayTranslate(alSrcTexts, ref alTgtTexts);
                }
                // A stop request overrides the state, so a run that raised the stop flag reports
                // StopProcess even if a helper had set Exception.
                if (_nStopProcess > 0)
                {
                    _exitState = ExitState.StopProcess;
                }
            }
            catch (System.Exception ex)
            {
                // Catches errors thrown outside the helpers' own handlers; the batch and merge
                // helpers record Exception in _exitState themselves.
                _strErrorMessage = ex.Message;
                _exitState = ExitState.Exception;
            }
            return _exitState;
        }

        /// <summary>
        /// 캐쉬를 쓰는 번역.
        /// </summary>
        /// <param name="alSrcTexts"></param>
        /// <param name="alTgtTexts"></param>
        /// <param name="alSubSrcTexts"></param>
        /// <returns></returns>
        private bool GetCacheTranslate(ArrayList alSrcTexts, ref ArrayList alTgtTexts, ref ArrayList alSubSrcTexts)
        {
            bool bResult = false;
            // Both output lists are cleared so that each index of alTgtTexts matches the same
            // index of alSrcTexts.
            alTgtTexts.Clear();
            alSubSrcTexts.Clear();
            try
            {
                for (int i = 0; i < alSrcTexts.Count; i++)
                {
                    // A hit copies the cached text; a miss leaves "" as a placeholder and queues
                    // the sentence, so alSubSrcTexts keeps input order. For inputs A, B, C with
                    // only B cached, alTgtTexts becomes "", B', "" and alSubSrcTexts becomes A, C.
                    if (_htCache.ContainsKey(alSrcTexts[i]))
                    {
                        alTgtTexts.Add(_htCache[alSrcTexts[i]]);
                    }
                    else
                    {
                        alTgtTexts.Add("");
                        alSubSrcTexts.Add(alSrcTexts[i]);
                    }
                }
                bResult = true;
            }
            catch (System.Exception ex)
            {
                _strErrorMessage = ex.Message;
            }
            return bResult;
        }

        /// <summary>
        /// 캐쉬를 쓰지 않는 번역.
        /// </summary>
        /// <param name="alSrcTexts"></param>
        /// <param name="alTgtTexts"></param>
        /// <returns></returns>
        private bool ArrayTranslate(ArrayList alSrcTexts, ref ArrayList alTgtTexts)
        {
            bool bResult = false;
            alTgtTexts.Clear();

            string[] strSrcTexts = null;
            string[] strTgtTexts = null;
            string strTgtText = "";
            int nProgressRate = 0;

            string[] strArrayTranslate = null;
            try
            {
                int nCount = 0;
                // nCount is the index of the first sentence in the current batch; it advances by
                // the batch size, so the loop ends once it passes the last index.
                while (nCount < alSrcTexts.Count)
                {
                    // A batch takes at most _nMaxTranslateCount sentences, and the remainder forms
                    // the last batch; with 75 sentences, the third batch starts at 60 and takes
                    // 15.
                    if (alSrcTexts.Count - nCount > _nMaxTranslateCount)
                    {
                        strSrcTexts = (string[])alSrcTexts.GetRange(nCount, _nMaxTranslateCount).ToArray(typeof(string));
                    }
                    else
                    {
                        strSrcTexts = (string[])alSrcTexts.GetRange(nCount, alSrcTexts.Count - nCount).ToArray(typeof(string));
                    }
                    // Element 0 of the reply is not read as a sentence result, so the loop starts
                    // at 1 and element i answers strSrcTexts[i - 1].
                    strTgtTexts = _TranService.NSentArrayTranslation(_strAuthID, _strSrcLangCode, _strTgtLangCode, strSrcTexts, _strUserDict);
                    for (int i = 1; i < strTgtTexts.GetLength(0); i++)
                    {

                        // Each element has the form "true\t<translation>"; trailing newlines are
                        // removed before splitting.
                        if (!string.IsNullOrEmpty(strTgtTexts[i]))
                        {
                            strTgtText = strTgtTexts[i].TrimEnd('\n');
                            if (!string.IsNullOrEmpty(strTgtText))
                            {
                                strArrayTranslate = strTgtText.Split('\t');
                                // Anything other than a "true" flag with non-empty text falls back
                                // to the source sentence, so a failed sentence passes through
                                // untranslated.
                                if (strArrayTranslate[0] == "true" && !string.IsNullOrEmpty(strArrayTranslate[1]))
                                {
                                    alTgtTexts.Add(strArrayTranslate[1]);
                                    // Progress uses the absolute index across all batches;
                                    // sentence index 45 of 75 reports 45 * 100 / 75 = 60.
                                    nProgressRate = GetProgressRate(nCount + (i - 1), alSrcTexts.Count);
                                    FireEvent_SubString(nProgressRate, strSrcTexts[i - 1], strArrayTranslate[1]);
                                }
                                else
                                {
                                    alTgtTexts.Add(strSrcTexts[i - 1]);
                                    nProgressRate = GetProgressRate(nCount + (i - 1), alSrcTexts.Count);
                                    FireEvent_SubString(nProgressRate, strSrcTexts[i - 1], strSrcTexts[i - 1]);
                                }
                            }
                        }
                        // After element i, alTgtTexts must hold nCount + i items; if the element
                        // was empty, nothing was added above, so the source sentence fills the
                        // slot. For example, nCount 30 and i 1 require 31 items.
                        if (alTgtTexts.Count < nCount + i)	//빈 번역은 원문으로 채워 순서를 지킨다.
                        {
                            alTgtTexts.Add(strSrcTexts[i - 1]);
                        }
                        // Checked after each sentence so a stop takes effect mid-batch; the outer
                        // check then leaves the batch loop as well.
                        if (_nStopProcess > 0)
                        {
                            break;
                        }
                    }
                    if (_nStopProcess > 0)
                    {
                        break;
                    }

                    nCount += _nMaxTranslateCount;
                }

                // Sent after the batches finish or after a stop breaks out, but not when an
                // exception jumps to the catch.
                FireEvent_SubString(100, "", "");	//ProgressBar 100%로 설정하기 위해.
                // Returns true only on a full run; on false the caller skips the merge, so partial
                // results never reach the cache.
                if (_nStopProcess == 0)	//정상 종료.
                {
                    bResult = true;
                }
            }
            catch (System.Exception ex)
            {
                _strErrorMessage = ex.Message;
                // Setting the shared state lets the public ArrayTranslate report Exception, even
                // though this method only returns false.
                _exitState = ExitState.Exception;
            }
            return bResult;
        }

        /// <summary>
        /// ProgressBar 진행율.
        /// </summary>
        /// <param name="nIndex"></param>
        /// <param name="nCount"></param>
        /// <returns></returns>
        private int GetProgressRate(int nIndex, int nCount)
        {
            // Integer division truncates, so valid indexes give 0 up to 99; the final 100 comes
            // from the explicit call after the loop. The caller only reaches this inside a
            // non-empty loop, so nCount is never zero here.
            return nIndex * 100 / nCount;
        }

        /// <summary>
        /// 캐쉬에 저장하는 번역.
        /// </summary>
        /// <param name="alSrcTexts"></param>
        /// <param name="alTgtTexts"></param>
        /// <param name="alSubSrcTexts"></param>
        /// <param name="alSubTgtTexts"></param>
        /// <returns></returns>
        private bool SetCacheTranslate(ArrayList alSrcTexts, ref ArrayList alTgtTexts, ref ArrayList alSubSrcTexts, ref ArrayList alSubTgtTexts)
        {
            bool bResult = false;
            string strTgtText = "";
            try
            {
                // nIndex walks alSubTgtTexts in step with the empty slots of alTgtTexts, because
                // the two earlier steps filled both lists in the same order.
                int nIndex = 0;
                for (int i = 0; i < alTgtTexts.Count; i++)
                {
                    strTgtText = (string)alTgtTexts[i];
                    // Only placeholders are replaced; cached hits are never empty because the
                    // cache never stores an empty translation.
                    if (string.IsNullOrEmpty(strTgtText))
                    {
                        alTgtTexts[i] = alSubTgtTexts[nIndex];
                        // A translation equal to its source, including the fallback copy made for
                        // a failed sentence, is not cached, so it is requested again next time.
                        if ((string)alSubSrcTexts[nIndex] != (string)alSubTgtTexts[nIndex])
                        {

                            //캐쉬를 HashTable로 구현.
                            if (_htCache.Count == _nMaxCacheCount)
                            {
                                // Eviction removes the oldest key from both collections before the
                                // insert check, so the cache count never rises above
                                // _nMaxCacheCount.
                                _htCache.Remove(_alCacheKeys[0]);
                                _alCacheKeys.RemoveAt(0);
                            }
                            // The same sentence can appear twice in one request; without this
                            // check, the second copy would make Hashtable.Add throw.
                            if (!_htCache.Contains(alSrcTexts[i]))
                            {
                                if (!string.IsNullOrEmpty((string)alTgtTexts[i]))
                                {
                                    _htCache.Add(alSrcTexts[i], alTgtTexts[i]);
                                    // The key list gets the same key so that eviction follows
                                    // insertion order.
                                    _alCacheKeys.Add(alSrcTexts[i]);
                                }
                            }
                        }
                        nIndex++;
                    }
                    // On a stop, the method returns false even though earlier slots were already
                    // filled.
                    if (_nStopProcess > 0)
                    {
                        break;
                    }
                }
                if (_nStopProcess == 0)	//정상 종료.
                {
                    bResult = true;
                }

            }
            catch (System.Exception ex)
            {
                _strErrorMessage = ex.Message;
                _exitState = ExitState.Exception;
            }
            return bResult;
        }

        /// <summary>
        /// 단일구문 번역.
        /// 번역텍스트를 string으로 넘김.
        /// </summary>
        /// <param name="strSrcLangCode"></param>
        /// <param name="strTgtLangCode"></param>
        /// <param name="strSrcText"></param>
        /// <param name="strTgtText"></param>
        /// <param name="strMessage"></param>
        /// <returns></returns>
        public bool SimpleTranslate(string strSrcLangCode, string strTgtLangCode, string strSrcText, ref string strTgtText, ref string strMessage)
        {
            bool bResult = false;
            strTgtText = "";
            strMessage = "";
            string strNResult = "";
            string[] strResult = null;
            try
            {
                // Sends one text with the compression flag and the dictionary selector; the cache
                // is not used on this path.
                strNResult = _TranService.NSentTranslation(_strAuthID, strSrcLangCode, strTgtLangCode, strSrcText, _strCompress, _strUserDict);
                strResult = strNResult.Split('\t');
                // On "100" and "000", the third field is the translation, and TrimEnd drops
                // trailing whitespace such as line breaks; on any other code the method returns
                // false and leaves strMessage empty.
                if (strResult[0] == "100" && strResult[1] == "000")
                {
                    strTgtText = strResult[2].TrimEnd();
                    bResult = true;
                }
            }
            catch (System.Exception ex)
            {
                _strErrorMessage = ex.Message;
            }
            return bResult;
        }

        /// <summary>
        /// 유료 고객 전체 사전단어 조회.
        /// </summary>
        /// <param name="strUserDictLangCode"></param>
        /// <param name="strUserWordList"></param>
        /// <param name="strMessage"></param>
        /// <returns></returns>
        public bool LoadUserWordList(string strUserDictLangCode, ref string strUserWordList, ref string strMessage)
        {
            bool bResult = false;
            strUserWordList = "";
            string[] strResults = null;
            string[] strResult = null;
            try
            {
                // Element 0 of the reply holds the status fields, and element 1 holds the word
                // list packed in the layout that Decompress reads.
                strResults = _UserDictService.GetAllWordList(_strAuthID, strUserDictLangCode, "0", "1");
                strResult = strResults[0].Split('\t');
                if(strResult[0] == "100" && strResult[1] == "000")
                {
                    // Decoded as UTF-8; Decompress returns null on malformed input instead of
                    // throwing.
                    strUserWordList = Decompress(strResults[1], false);
                    bResult = true;
                }
                else
                {
                    strMessage = strResult[2];
                }
            }
            catch (System.Exception ex)
            {
                _strErrorMessage = ex.Message;
            }

            return bResult;
        }

        /// <summary>
        /// 사전단어 추가.
        /// </summary>
        /// <param name="strUserDictLangCode"></param>
        /// <param name="strSpell"></param>
        /// <param name="strPumsa"></param>
        /// <param name="strMean"></param>
        /// <param name="strMessage"></param>
        /// <returns></returns>
        public bool InsertUserWord(string strUserDictLangCode, string strSpell, string strPumsa, string strMean, ref string strMessage)
        {
            bool bResult = false;
            string strResult = "";
            string[] strResults = null;
            try
            {
                strResult = _UserDictService.InsertWord(_strAuthID, strUserDictLangCode, strSpell, strPumsa, strMean);
                strResults = strResult.Split('\t');
                if (strResults[0] == "100" && strResults[1] == "000")
                {
                    bResult = true;
                }
                // The third field is passed back whether or not the insert succeeded, so the
                // caller can show the server's text in both cases.
                strMessage = strResults[2];
            }
            catch (System.Exception ex)
            {
                _strErrorMessage = ex.Message;
            }
            return bResult;
        }

        /// <summary>
        /// 사전단어 수정.
        /// </summary>
        /// <param name="strUserDictLangCode"></param>
        /// <param name="strSpell"></param>
        /// <param name="strPumsa"></param>
        /// <param name="strMean"></param>
        /// <param name="strMessage"></param>
        /// <returns></returns>
        public bool ModifyUserWord(string strUserDictLangCode, string strSpell, string strPumsa, string strMean, ref string strMessage)
        {
            bool bResult = false;
            string strResult = "";
            string[] strResults = null;
            try
            {
                // Reply handling matches InsertUserWord: success on "100" and "000", with the
                // message taken from the third field either way.
                strResult = _UserDictService.EditWord(_strAuthID, strUserDictLangCode, strSpell, strPumsa, strMean);
                strResults = strResult.Split('\t');
                if (strResults[0] == "100" && strResults[1] == "000")
                {
                    bResult = true;
                }
                strMessage = strResults[2];
            }
            catch (System.Exception ex)
            {
                _strErrorMessage = ex.Message;
            }

            return bResult;
        }

        /// <summary>
        /// 사전단어 삭제.
        /// </summary>
        /// <param name="strUserDictLangCode"></param>
        /// <param name="strSpell"></param>
        /// <param name="strMessage"></param>
        /// <returns></returns>
        public bool DeleteUserWord(string strUserDictLangCode, string strSpell, ref string strMessage)
        {
            bool bResult = false;
            string strResult = "";
            string[] strResults = null;
            try
            {
                // The word is named only by the dictionary code and its spelling, and the message
                // comes back in both outcomes.
                strResult = _UserDictService.DeleteWord(_strAuthID, strUserDictLangCode, strSpell);
                strResults = strResult.Split('\t');
                if(strResults[0] == "100" && strResults[1] == "000")
                {
                    bResult = true;
                }
                strMessage = strResults[2];
            }
            catch (System.Exception ex)
            {
                _strErrorMessage = ex.Message;
            }

            return bResult;
        }

        /// <summary>
        /// 사전단어 목록 삭제.
        /// </summary>
        /// <param name="strUserDictLangCode"></param>
        /// <param name="strSpellLists"></param>
        /// <param name="strMessage"></param>
        /// <returns></returns>
        public bool DeleteUserWordList(string strUserDictLangCode, string[] strSpellLists, ref string strMessage)
        {
            bool bResult = false;
            string[] strResults = null;
            string[] strResult = null;
            try
            {
                // Unlike the single-word calls, the reply is an array; only its element 0 is
                // parsed for status and message.
                strResults = _UserDictService.DeleteWordList(_strAuthID, strUserDictLangCode, strSpellLists);
                strResult = strResults[0].Split('\t');
                if (strResult[0] == "100" && strResult[1] == "000")
                {
                    bResult = true;
                }
                strMessage = strResult[2];
            }
            catch (System.Exception ex)
            {
                _strErrorMessage = ex.Message;
            }

            return bResult;
        }

        /// <summary>
        /// Produces Base64 text of a 4-byte length prefix followed by GZip data, the layout
        /// Decompress reads. The prefix holds the uncompressed byte count in BitConverter's byte
        /// order. bUnicode selects UTF-16 instead of UTF-8 and must match on both sides; the method
        /// returns null if anything throws.
        /// </summary>
        private static string Compress(string strText, bool bUnicode)
        {

            string outstr = null;
            try
            {
                byte[] returnbyte;
                byte[] bytedata;
                if (bUnicode)
                {
                    bytedata = System.Text.Encoding.Unicode.GetBytes(strText);
                }
                else
                {
                    bytedata = System.Text.Encoding.UTF8.GetBytes(strText);
                }

                using (MemoryStream ms = new MemoryStream())
                {
                    // leaveOpen is true so the memory stream stays usable after the GZip stream
                    // closes; closing GZip first flushes its footer, which the copied bytes need.
                    using (GZipStream zipStream = new GZipStream(ms, CompressionMode.Compress, true))
                    {
                        zipStream.Write(bytedata, 0, bytedata.Length);
                        zipStream.Close();
                    }
                    ms.Position = 0;

                    // After rewinding, reading ms.Length bytes copies the whole compressed output.
                    byte[] outdata = new byte[ms.Length];
                    ms.Read(outdata, 0, outdata.Length);
                    returnbyte = new byte[outdata.Length + 4];
                    Buffer.BlockCopy(outdata, 0, returnbyte, 4, outdata.Length);
                    // The prefix records bytedata.Length, the size before compression, so
                    // Decompress can size its buffer; a 10-byte text gets a prefix holding 10.
                    Buffer.BlockCopy(BitConverter.GetBytes(bytedata.Length), 0, returnbyte, 0, 4);
                    ms.Close();

                    outstr = Convert.ToBase64String(returnbyte);
                }
            }
            catch { }

            return outstr;

        }
        /// <summary>
        /// Reverses Compress: it decodes the Base64, reads the 4-byte length, inflates the rest
        /// into a buffer of exactly that size and decodes it with the chosen encoding. It returns
        /// null on any exception.
        /// </summary>
        private static string Decompress(string strCompressedText, bool bUnicode)
        {

            string true_data = null;
            try
            {
                byte[] inputdata = Convert.FromBase64String(strCompressedText);
                using (MemoryStream ms = new MemoryStream())
                {
                    // The prefix gives the uncompressed byte count, so the buffer holds the whole
                    // text without growing.
                    int dataLength = BitConverter.ToInt32(inputdata, 0);

                    // Only the bytes after the prefix are GZip data, and the stream is rewound
                    // before reading them.
                    ms.Write(inputdata, 4, inputdata.Length - 4);

                    byte[] buffer = new byte[dataLength];

                    ms.Position = 0;
                    using (GZipStream zipStream = new GZipStream(ms, CompressionMode.Decompress))
                    {
                        int nRead = 0;
                        int nTotal = 0;
                        // A single Read may return fewer bytes than requested, so reading repeats
                        // until the buffer is full or the stream ends.
                        while (nTotal < buffer.Length && (nRead = zipStream.Read(buffer, nTotal, buffer.Length - nTotal)) > 0)
                        {
                            nTotal += nRead;
                        }
                        zipStream.Close();
                    }


                    ms.Close();

                    // If the stream ended early, the unfilled bytes stay zero and are decoded
                    // along with the rest.
                    if (bUnicode)
                    {
                        true_data = System.Text.Encoding.Unicode.GetString(buffer);
                    }
                    else
                    {
                        true_data = System.Text.Encoding.UTF8.GetString(buffer);
                    }
                }
            }
            catch { }
            return true_data;


        }
    }
}
