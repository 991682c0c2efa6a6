/*
 * Connects an Office 2007 host (Excel, PowerPoint or Word) to a translation service through the
 * COM add-in interface and ribbon callbacks. OnConnection stores the host application and its
 * lowercased name, and that name later picks the per-application code paths. The ribbon asks
 * GetVisible, GetEnabled, GetLabel, GetImage and GetPressed for control state and calls OnAction
 * and checkBoxOnAction on clicks, while _bLogIn gates the translate, dictionary and option
 * controls. A document translation is one call in three steps: a scan that collects source texts
 * through scanner events, one array translation, and a second scan that writes the target texts
 * back by position. A stop flag set from the progress dialog is copied into the active scanner or
 * translator on every event, and most exceptions are stored in _strErrorMessage instead of
 * reaching the host.
 */
namespace Zenrerix.Notii.Site.Client.MsOffice2007.Addin
{
    using Extensibility;
    using Zenrerix.Component.MsOffice2007.Excel;
    using Zenrerix.Component.MsOffice2007.PowerPoint;
    using Zenrerix.Component.MsOffice2007.Word;
    using Zenrerix.Notii.Site.Client.Dialogs;
    using Zenrerix.Notii.Site.Client.Translates;
    using Microsoft.Office.Core;
    using Microsoft.Office.Interop.Excel;
    using Microsoft.Office.Interop.PowerPoint;
    using Microsoft.Office.Interop.Word;
    using Microsoft.Win32;
    using stdole;
    using System;
    using System.Collections;
    using System.Drawing;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using _Excel = Microsoft.Office.Interop.Excel;
    using _PowerPoint = Microsoft.Office.Interop.PowerPoint;
    using _Word = Microsoft.Office.Interop.Word;

    /// <summary>
    /// The Guid and ProgId give the class its COM identity, which is what Office uses to create the
    /// add-in; changing either breaks the existing registration.
    /// </summary>
    [Guid("182B4B80-3364-4FF2-B6C0-F4F8E248CA15"), ProgId("Zenrerix.Notii.Site.Client.MsOffice2007.Addin.Connect")]
    public class Connect : IDTExtensibility2, IRibbonExtensibility
    {
        /// <summary>
        /// Held as object because the host type differs; later code casts it to the Excel,
        /// PowerPoint or Word Application chosen by _strOfficeName.
        /// </summary>
        private object _applicationObject;
        private object _addInInstance;
        /// <summary>
        /// Set in OnLoad and used by SignIn, SignOut and checkBoxOnAction to invalidate controls,
        /// so those paths assume the ribbon has already loaded.
        /// </summary>
        private IRibbonUI _ribbonUI;
        private bool _bCheckedKETranslate = false;
        private bool _bLogIn = false;
        /// <summary>
        /// Index into the parallel arrays TranLangCodes, SrcLangCodes and TgtLangCodes of
        /// _TranslatesEx. It stays 0 until a translate checkbox handler finds its code, so
        /// DoTranslate uses the first pair until then.
        /// </summary>
        private int _nTranLangCodeIndex;
        /// <summary>
        /// Position in _alTgtTexts used by the replace pass; it advances once per scanner event,
        /// matched or not, and RunTranslateDlg resets it before each scan.
        /// </summary>
        private int _nSrcTextsIndex;
        /// <summary>
        /// Set by the progress dialog's stop event and copied into StopProcess of whichever scanner
        /// or translator raises the next event.
        /// </summary>
        private bool _bStopProcess = false;
        /// <summary>
        /// Selects the mode of OfficexEx_FireEvent: false collects source texts, true hands back
        /// translated texts.
        /// </summary>
        private bool _bReplace = false;
        private bool _bUsedUserDict = false;
        /// <summary>
        /// Passed to each scanner's Init, so a change in the option dialog takes effect on the next
        /// translation run.
        /// </summary>
        private bool _bOutSrcAndTgt = false;
        private string _strOfficeName = "";
        /// <summary>
        /// Label for the login button, read by GetLabel and switched between its two texts by
        /// SignIn and SignOut.
        /// </summary>
        private string _strConnection = "로그인";
        /// <summary>
        /// Starts true, so the first of the two translate checkboxes shows as pressed before the
        /// user touches either.
        /// </summary>
        private bool _bCheckedEKTranslate = true;
        /// <summary>
        /// Receives the message of most caught exceptions; the code shown only writes it and never
        /// displays it.
        /// </summary>
        private string _strErrorMessage = "";
        /// <summary>
        /// One progress dialog shared by every run; it is shown and hidden per run rather than
        /// created again.
        /// </summary>
        private TranslateDlg _TranslateDlg = new TranslateDlg();
        private TranslatesEx _TranslatesEx = new TranslatesEx();
        /// <summary>
        /// Subkey under HKEY_CURRENT_USER that holds the saved email, the last login day and the
        /// notice flag.
        /// </summary>
        private string _strRegistryKey = @"Software\ZENRERIX\Notii\MsOffice2007\Addin";
        private string _strEmail = "";
        /// <summary>
        /// Source texts in scan order; the replacement pass relies on _alTgtTexts keeping the same
        /// order and count as this list.
        /// </summary>
        private ArrayList _alSrcTexts = new ArrayList();
        private ArrayList _alTgtTexts = new ArrayList();

        public Connect()
        {
        }

        public void OnConnection(object application, ext_ConnectMode connectMode, object addInInst, ref Array custom)
        {
            // The host and add-in instance are kept for the whole session, until OnDisconnection
            // clears the host reference.
            _applicationObject = application;
            _addInInstance = addInInst;

            // The Name property is read by late-bound reflection because the host's type is not
            // known yet; the lowercased value must match the case labels in GetRangeOption and
            // DoOffice exactly.
            _strOfficeName = (string)application.GetType().InvokeMember("Name", System.Reflection.BindingFlags.GetProperty, null, application, null);
            _strOfficeName = _strOfficeName.ToLower();
            string strVersion = (string)application.GetType().InvokeMember("Version", System.Reflection.BindingFlags.GetProperty, null, application, null);
        }
        public void OnDisconnection(ext_DisconnectMode disconnectMode, ref Array custom)
        {
            // Passing true signs out on the service but skips ribbon updates and message boxes,
            // since the ribbon is going away.
            SignOut(true);
            _applicationObject = null;
        }
        public void OnAddInsUpdate(ref Array custom)
        {
        }
        public void OnStartupComplete(ref Array custom)
        {
        }
        public void OnBeginShutdown(ref Array custom)
        {
        }
        /// <summary>
        /// Returns the ribbon XML stored as a project resource for every RibbonID, so each host
        /// gets the same ribbon layout.
        /// </summary>
        string IRibbonExtensibility.GetCustomUI(string RibbonID)
        {
            return Properties.Resources.Ribbon;
        }
        public void OnLoad(IRibbonUI ribbon)
        {
            // The ribbon object is needed later to force it to query the callbacks again after
            // state changes.
            _ribbonUI = ribbon;
        }
        /// <summary>
        /// Shows a language checkbox only when the service's list of display names contains that
        /// pair; the text searched for is the same text GetLabel uses for the checkbox. Any other
        /// control id is reported hidden.
        /// </summary>
        public bool GetVisible(IRibbonControl control)
        {
            bool bVisible = false;

            switch (control.Id)
            {
                case "checkBox_EKTranslate":
                    // GetLength(0) is the length of the one-dimensional array; the loop stops at
                    // the first match.
                    for (int k = 0; k < _TranslatesEx.TranLangCodes_Hangule.GetLength(0); k++)
                    {
                        if (_TranslatesEx.TranLangCodes_Hangule[k] == "영한번역")
                        {
                            bVisible = true;
                            break;
                        }
                    }
                    break;
                case "checkBox_KETranslate":
                    for (int k = 0; k < _TranslatesEx.TranLangCodes_Hangule.GetLength(0); k++)
                    {
                        if (_TranslatesEx.TranLangCodes_Hangule[k] == "한영번역")
                        {
                            bVisible = true;
                            break;
                        }
                    }
                    break;
                case "checkBox_CKTranslate":
                    for (int k = 0; k < _TranslatesEx.TranLangCodes_Hangule.GetLength(0); k++)
                    {
                        if (_TranslatesEx.TranLangCodes_Hangule[k] == "중한번역")
                        {
                            bVisible = true;
                            break;
                        }
                    }
                    break;
                default:
                    bVisible = false;
                    break;
            }

            return bVisible;
        }
        /// <summary>
        /// Each listed translation, dictionary and option control follows _bLogIn, so they grey out
        /// until sign-in succeeds and again after sign-out; every other id returns false.
        /// </summary>
        public bool GetEnabled(IRibbonControl control)
        {
            bool bEnabled = false;

            switch (control.Id)
            {
                case "splitButton_Translate":
                    bEnabled = _bLogIn;
                    break;
                case "button_Translate":
                    bEnabled = _bLogIn;
                    break;
                case "checkBox_EKTranslate":
                    bEnabled = _bLogIn;
                    break;
                case "checkBox_KETranslate":
                    bEnabled = _bLogIn;
                    break;
                case "button_SimpleTranslate":
                    bEnabled = _bLogIn;
                    break;
                case "button_UserDict":
                    bEnabled = _bLogIn;
                    break;
                case "button_Option":
                    bEnabled = _bLogIn;
                    break;
                case "button_Reserved":
                    bEnabled = _bLogIn;
                    break;
                default:
                    bEnabled = false;
                    break;
            }

            return bEnabled;
        }
        /// <summary>
        /// Returns fixed display text per control; only the login button's text changes, taken from
        /// _strConnection so it follows the sign-in state.
        /// </summary>
        public string GetLabel(IRibbonControl control)
        {
            string strLabel = "";

            switch (control.Id)
            {
                case "button_LogIn":
                    strLabel = _strConnection;
                    break;
                case "button_Translate":
                    strLabel = "번역";
                    break;
                case "checkBox_EKTranslate":
                    strLabel = "영한번역";
                    break;
                case "checkBox_KETranslate":
                    strLabel = "한영번역";
                    break;
                case "button_SimpleTranslate":
                    strLabel = "단문번역";
                    break;
                case "button_UserDict":
                    strLabel = "사용자사전";
                    break;
                case "button_Option":
                    strLabel = "옵션";
                    break;
                case "button_Reserved":
                    strLabel = "예약버튼";
                    break;
                default:
                    strLabel = "";
                    break;
            }

            return strLabel;
        }
        /// <summary>
        /// Labels are shown for the listed buttons only; the checkboxes and any other id get false.
        /// </summary>
        public bool GetShowLabel(IRibbonControl control)
        {
            bool bShowLabel = false;
            switch (control.Id)
            {
                case "button_LogIn":
                    bShowLabel = true;
                    break;
                case "button_Translate":
                    bShowLabel = true;
                    break;
                case "button_SimpleTranslate":
                    bShowLabel = true;
                    break;
                case "button_UserDict":
                    bShowLabel = true;
                    break;
                case "button_Option":
                    bShowLabel = true;
                    break;
                case "button_Reserved":
                    bShowLabel = true;
                    break;
                default:
                    bShowLabel = false;
                    break;
            }

            return bShowLabel;
        }
        public string GetScreenTip(IRibbonControl control)
        {
            // The same tip text is returned for every control, whatever its id.
            return "Inserts text into the active worksheet.";
        }

        /// <summary>
        /// Loads a bitmap embedded in the assembly under the given prefix plus imageName, joined
        /// with no separator. If no resource has that name the stream is null and the Bitmap
        /// constructor throws.
        /// </summary>
        public Bitmap LoadImage(string imageName)
        {
            System.Reflection.Assembly assembly;

            assembly = System.Reflection.Assembly.GetExecutingAssembly();
            Stream stream = assembly.GetManifestResourceStream("MsOfficeToolbar07" + imageName);

            return new Bitmap(stream);
        }
        /// <summary>
        /// Converts project icons into the picture type the ribbon expects. The login button picks
        /// its icon from _bLogIn, and because SignIn and SignOut call Invalidate, the ribbon asks
        /// again and the icon flips with the state. Unlisted ids return null.
        /// </summary>
        public stdole.IPictureDisp GetImage(IRibbonControl control)
        {
            stdole.IPictureDisp ipd = null;

            switch (control.Id)
            {
                case "button_LogIn":
                    if (_bLogIn)
                    {
                        ipd = PictureConverter.IconToPictureDisp(Properties.Resources.LogOut);
                    }
                    else
                    {
                        ipd = PictureConverter.IconToPictureDisp(Properties.Resources.LogIn);
                    }
                    break;
                case "button_Translate":
                    ipd = PictureConverter.IconToPictureDisp(Properties.Resources.Translate);
                    break;
                case "button_SimpleTranslate":
                    ipd = PictureConverter.IconToPictureDisp(Properties.Resources.SimpleTranslate);
                    break;
                case "button_UserDict":
                    ipd = PictureConverter.IconToPictureDisp(Properties.Resources.UserDict);
                    break;
                case "button_Option":
                    ipd = PictureConverter.IconToPictureDisp(Properties.Resources.Option);
                    break;
                case "button_Reserved":
                    ipd = PictureConverter.IconToPictureDisp(Properties.Resources.Reserved);
                    break;
                default:
                    break;
            }

            return ipd;
        }
        public bool GetShowImage(IRibbonControl control)
        {
            return true;
        }
        /// <summary>
        /// Returns an empty string for every control; GetItemCount and GetItemLabel below likewise
        /// return zero and empty text.
        /// </summary>
        public string GetText(IRibbonControl control)
        {
            string strText = "";

            return strText;
        }

        public int GetItemCount(IRibbonControl control)
        {
            int nItemCount = 0;

            return nItemCount;
        }
        public string GetItemLabel(IRibbonControl control, int index)
        {
            string strItemLabel = "";

            return strItemLabel;
        }
        /// <summary>
        /// Maps item index 0, 1 and 2 to three embedded image files; any other index falls back to
        /// the file used for index 0.
        /// </summary>
        public Bitmap GetItemImage(IRibbonControl control, int itemIndex)
        {
            string strItemImage;

            switch (itemIndex)
            {
                case 0:
                    strItemImage = "camera.bmp";
                    break;
                case 1:
                    strItemImage = "video.bmp";
                    break;
                case 2:
                    strItemImage = "mp3device.bmp";
                    break;
                default:
                    strItemImage = "camera.bmp";
                    break;
            }

            System.Reflection.Assembly assembly;

            assembly = System.Reflection.Assembly.GetExecutingAssembly();
            Stream stream = assembly.GetManifestResourceStream("<your project name here>." + strItemImage);

            return new Bitmap(stream);
        }
        /// <summary>
        /// Every control is reported as regular size.
        /// </summary>
        public RibbonControlSize GetSize(IRibbonControl control)
        {
            RibbonControlSize iSize = RibbonControlSize.RibbonControlSizeRegular;

            return iSize;
        }
        /// <summary>
        /// Reports the stored checkbox states, which checkBoxOnAction keeps mutually exclusive;
        /// other ids read as unpressed.
        /// </summary>
        public bool GetPressed(IRibbonControl control)
        {
            bool bPressed = false;
            switch (control.Id)
            {
                case "checkBox_EKTranslate":
                    bPressed = _bCheckedEKTranslate;
                    break;
                case "checkBox_KETranslate":
                    bPressed = _bCheckedKETranslate;
                    break;
                default:
                    break;
            }
            return bPressed;
        }
        /// <summary>
        /// Dispatches button clicks by control id. The login button toggles between SignIn and
        /// SignOut on _bLogIn, and only the option button is wrapped here, since the other handlers
        /// catch their own exceptions.
        /// </summary>
        public void OnAction(IRibbonControl control)
        {
            switch (control.Id)
            {
                case "button_LogIn":
                    if (!_bLogIn)
                    {
                        SignIn();
                    }
                    else
                    {
                        SignOut(false);
                    }
                    break;
                case "button_Translate":
                    RunTranslateDlg();

                    break;
                case "button_SimpleTranslate":
                    RunSimpleTranslateDlg();

                    break;
                case "button_UserDict":
                    RunUserDictEditDlg();

                    break;
                case "button_Option":
                    try
                    {
                        RunOptionDlg();
                    }
                    catch (Exception fe)
                    {
                        _strErrorMessage = fe.Message;       
                    }

                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Makes the two language checkboxes act like a radio pair. Only a change from unchecked to
        /// pressed is acted on: that box becomes checked, the other is cleared and the matching
        /// index is stored. Clicking the box that is already checked changes nothing, and
        /// invalidating both controls makes the ribbon read GetPressed again, so it shows as
        /// checked once more.
        /// </summary>
        public void checkBoxOnAction(IRibbonControl control, bool pressed)
        {
            int k = 0;
            switch (control.Id)
            {
                case "checkBox_EKTranslate":
                    if (_bCheckedEKTranslate == false && pressed == true)
                    {
                        _bCheckedEKTranslate = pressed;
                        if (_bCheckedEKTranslate)
                        {
                            // Matches the code case-insensitively by uppercasing the entry; if no
                            // entry matches, _nTranLangCodeIndex keeps its earlier value while the
                            // checkbox state still changes.
                            for (k = 0; k < _TranslatesEx.TranLangCodes.GetLength(0); k++)
                            {
                                if (_TranslatesEx.TranLangCodes[k].ToUpper() == "EN-US>KO-KR")
                                {
                                    _nTranLangCodeIndex = k;
                                    break;
                                }
                            }
                            _bCheckedKETranslate = false;
                        }
                    }

                    break;
                case "checkBox_KETranslate":
                    if (_bCheckedKETranslate == false && pressed == true)
                    {
                        _bCheckedKETranslate = pressed;
                        if (_bCheckedKETranslate)
                        {
                            for (k = 0; k < _TranslatesEx.TranLangCodes.GetLength(0); k++)
                            {
                                if (_TranslatesEx.TranLangCodes[k].ToUpper() == "KO-KR>EN-US")
                                {
                                    _nTranLangCodeIndex = k;
                                    break;
                                }
                            }
                            _bCheckedEKTranslate = false;
                        }
                    }

                    break;
                default:
                    break;
            }

            // Both controls are invalidated on every call, including ignored clicks, so the ribbon
            // always redraws from the stored flags.
            _ribbonUI.InvalidateControl("checkBox_EKTranslate");
            _ribbonUI.InvalidateControl("checkBox_KETranslate");
        }
        public void OnChange(IRibbonControl control, string text)
        {
        }

        /// <summary>
        /// Runs the login dialog, pre-filled with the email saved in the registry, and signs in on
        /// the service. On success it saves or clears the email according to the dialog's checkbox,
        /// may show the day's notice, flips the ribbon to the signed-in state and confirms, unless
        /// a notice was shown. Cancelling the dialog leaves bLogIn false.
        /// </summary>
        private bool SignIn()
        {
            bool bLogIn = false;
            bool bSavedEmail = false;
            string strApplyNotifyInfo = "";
            bool bShowNotifyInfo = false;

            try
            {
                // CreateSubKey opens the key if it exists and creates it otherwise, so the read
                // below works on first use with the default of an empty string.
                RegistryKey rk = Registry.CurrentUser.CreateSubKey(_strRegistryKey);
                _strEmail = (string)rk.GetValue("Email", "");
                if (!string.IsNullOrEmpty(_strEmail))
                {
                    bSavedEmail = true;
                }
                LogInDlg loginForm = new LogInDlg(_strEmail, bSavedEmail);
                if (loginForm.ShowDialog() == DialogResult.OK)
                {
                    _strEmail = loginForm._strEmail;
                    // The service fills strApplyNotifyInfo with notice text when there is any;
                    // empty text means no notice dialog.
                    bLogIn = _TranslatesEx.SignIn(_strEmail, loginForm._strPassWord, ref strApplyNotifyInfo);
                    if (bLogIn)
                    {
                        if (loginForm._bSavedEmail)
                        {
                            rk.SetValue("Email", loginForm._strEmail);
                        }
                        else
                        {
                            rk.SetValue("Email", "");
                        }

                        if (!string.IsNullOrEmpty(strApplyNotifyInfo))
                        {
                            bShowNotifyInfo = SignIn_ShowNotifyInfo(strApplyNotifyInfo);
                        }

                        _bLogIn = true;
                        _strConnection = "로그아웃";
                        // Invalidate makes the ribbon query every callback again, so GetEnabled,
                        // GetLabel and GetImage pick up the new _bLogIn and _strConnection.
                        _ribbonUI.Invalidate();
                        if (!bShowNotifyInfo)
                        {
                            MessageBox.Show("로그인이 정상적으로 처리되었습니다.");
                        }
                    }
                    bLogIn = true;
                }
            }
            catch (Exception fe)
            {
                _strErrorMessage = fe.Message;
            }
            return bLogIn;
        }
        /// <summary>
        /// Decides whether to show the service notice, using the registry as memory across
        /// sessions. The first login on a new day stores the day and resets ShowNotifyMessage to
        /// true, so the notice shows; later logins that day show it only while the flag is still
        /// true. Ticking the dialog's checkbox writes false, which hides the notice until the day
        /// changes. Returns true when the dialog was shown.
        /// </summary>
        private bool SignIn_ShowNotifyInfo(string strInfo)
        {
            bool bShowNotifyInfo = false;
            bool bApplyNotifyInfo = false;

            try
            {
                if (string.IsNullOrEmpty(strInfo))
                {
                    return bShowNotifyInfo;
                }

                RegistryKey rk = Registry.CurrentUser.CreateSubKey(_strRegistryKey);
                string strOldLogInDate = (string)rk.GetValue("LogInDate", "");

                //로그인한 날짜를 비교한다.
                bool bLoggedInToday = false;

                //현재 로그인한 날짜를 기록한다.
                DateTime dt = DateTime.Now;
                // The day is stored as year/month/day without zero padding; only equality with the
                // stored text is tested, so the format just has to stay the same between writes.
                string strCurLogInDate = string.Format("{0}/{1}/{2}", dt.Year, dt.Month, dt.Day);
                if (string.IsNullOrEmpty(strOldLogInDate))
                {
                    rk.SetValue("LogInDate", strCurLogInDate);
                    rk.SetValue("ShowNotifyMessage", "true");
                }
                else
                {
                    if (strCurLogInDate == strOldLogInDate)
                    {
                        bLoggedInToday = true;
                    }
                    else
                    {
                        rk.SetValue("LogInDate", strCurLogInDate);
                        rk.SetValue("ShowNotifyMessage", "true");
                    }
                }

                // Only a repeat login on the same day consults the stored flag; a new day always
                // counts as unseen because the flag was just reset above.
                if (bLoggedInToday)
                {
                    //지난 기록을 불러와서 로그인한 경우
                    string strShowNotify = (string)rk.GetValue("ShowNotifyMessage", "true");
                    if (strShowNotify == "true")
                    {
                        //공지사항을 보여준 경우
                        bApplyNotifyInfo = true;
                    }
                    else
                    {
                        //공지사항을 보여주지 않은 경우
                        bApplyNotifyInfo = false;
                    }
                }
                else
                {
                    //오늘 처음 로그인한 경우
                    bApplyNotifyInfo = true;
                }

                if (bApplyNotifyInfo)
                {
                    //오늘 처음 로그인한 경우이거나 공지사항을 보여주지 않은 경우
                    NotifyDlg notifyForm = new NotifyDlg(strInfo);
                    notifyForm.ShowDialog();

                    //해당 날짜의 공지사항을 보여줄지 결정한다.
                    if (notifyForm._bCheckedItem)
                    {
                        rk.SetValue("ShowNotifyMessage", "false");
                    }
                    else
                    {
                        rk.SetValue("ShowNotifyMessage", "true");
                    }
                }

                //메시지를 보여주면 true, 아니면 false
                bShowNotifyInfo = bApplyNotifyInfo;
            }
            catch (Exception fe)
            {
                _strErrorMessage = fe.Message;
            }

            return bShowNotifyInfo;
        }
        /// <summary>
        /// Signs out on the service only when signed in, and returns false otherwise without
        /// contacting it. A successful interactive sign-out resets the label, the flag and the
        /// ribbon and confirms; a failed one shows the server's message if it sent one. During
        /// disconnection the local state is left unchanged.
        /// </summary>
        private bool SignOut(bool bOnDisconnection)
        {
            bool bSignOut = false;
            string strServerMessage = "";
            if (!_bLogIn)
            {
                return bSignOut;
            }

            try
            {
                bSignOut = _TranslatesEx.SignOut(ref strServerMessage);
                if (bSignOut)
                {
                    if (!bOnDisconnection)
                    {
                        _bLogIn = false;
                        _strConnection = "로그인";
                        _ribbonUI.Invalidate();
                        MessageBox.Show("로그아웃이 정상적으로 처리되었습니다.");
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(strServerMessage))
                    {
                        MessageBox.Show(strServerMessage);
                    }
                }
            }
            catch (Exception fe)
            {
                _strErrorMessage = fe.Message;
            }

            return bSignOut;
        }
        /// <summary>
        /// Runs one document translation. It asks for the range, hooks the stop and progress
        /// events, then scans once to collect texts, translates them in one request, and scans
        /// again with _bReplace set to write the results back. Any failed step returns false early,
        /// and the finally block still unhooks the events and hides the dialog.
        /// </summary>
        private bool RunTranslateDlg()
        {
            bool bTranslate = false;

            int nRangeType = 0;
            int nStartPage = 0;
            int nEndPage = 0;

            try
            {
                bTranslate = GetRangeOption(_strOfficeName, out nRangeType, out nStartPage, out nEndPage);
                if (!bTranslate)
                {
                    return bTranslate;
                }

                // The handlers are attached per run and removed in the finally block; a new
                // delegate removes the earlier one because delegates compare equal by target and
                // method.
                _TranslateDlg.FireEvent += new TranslateDlg.FireEventHandler(TranslateDlg_FireEvent);
                _TranslatesEx.FireEvent += new TranslatesEx.FireEventHandler(TranslatesEx_Event);

                // Both lists and the position are cleared so texts from an earlier run do not
                // shift this run's replacement positions.
                _alSrcTexts.Clear();
                _alTgtTexts.Clear();
                _nSrcTextsIndex = 0;

                _bStopProcess = false;
                _bReplace = false;

                // Show is modeless, so the scan keeps running on this thread; the DoEvents calls
                // in the event handlers let the dialog repaint and receive the stop click.
                _TranslateDlg.Show();

                bTranslate = DoOffice(_strOfficeName, nRangeType, nStartPage, nEndPage);
                if (!bTranslate)
                {
                    return bTranslate;
                }
                _TranslateDlg.Update();

                bTranslate = DoTranslate();
                if (!bTranslate)
                {
                    return bTranslate;
                }
                _TranslateDlg.Update();


                // The replace pass matches texts by position, so the second scan must raise its
                // events in the same order and number as the first for each text to receive its
                // own translation.
                _nSrcTextsIndex = 0;
                _bReplace = true;
                DoOffice(_strOfficeName, nRangeType, nStartPage, nEndPage);
            }
            catch (Exception fe)
            {
                _strErrorMessage = fe.Message;
            }
            finally
            {
                _TranslatesEx.FireEvent -= new TranslatesEx.FireEventHandler(TranslatesEx_Event);
                _TranslateDlg.FireEvent -= new TranslateDlg.FireEventHandler(TranslateDlg_FireEvent);
                _TranslateDlg.Hide();

                if (bTranslate)
                {
                    MessageBox.Show("완료");
                }
            }

            return bTranslate;
        }
        /// <summary>
        /// Counts the units of the active document (sheets for Excel, slides for PowerPoint, pages
        /// of the first pane for Word) and lets the user choose a range from 1 to that count. It
        /// returns true only when the range dialog is confirmed; an unknown host or a count of zero
        /// returns false, with nRangeType left at -1.
        /// </summary>
        private bool GetRangeOption(string strOfficeName, out int nRangeType, out int nStartPage, out int nEndPage)
        {
            nRangeType = -1;
            nStartPage = 0;
            nEndPage = 0;
            bool bSetPages = false;

            try
            {
                switch (strOfficeName)
                {
                    case "microsoft excel":
                        _Excel.Application application = (_Excel.Application)_applicationObject;
                        _Excel.Workbook doc = application.ActiveWorkbook;
                        nEndPage = doc.Sheets.Count;

                        break;
                    case "microsoft powerpoint":
                        _PowerPoint.Application application2 = (_PowerPoint.Application)_applicationObject;
                        _PowerPoint.Presentation doc2 = application2.ActivePresentation;
                        nEndPage = doc2.Slides.Count;

                        break;
                    case "microsoft word":
                        _Word.Application application3 = (_Word.Application)_applicationObject;
                        _Word.Document doc3 = application3.ActiveDocument;

                        // Word pages are counted through the active window's first pane (the Panes
                        // collection is 1-based), so the count reflects that window's layout.
                        nEndPage = doc3.ActiveWindow.Panes[1].Pages.Count;

                        break;
                    default:
                        MessageBox.Show("문서 타입을 알 수 없습니다.");
                        return bSetPages;
                }

                if (nEndPage > 0)
                {
                    nStartPage = 1;
                    //페이지 범위 줄 수 있는 대한 설정 클래스 호출
                    RangeOptionDlg optionForm = new RangeOptionDlg(_strOfficeName, nStartPage, nEndPage);
                    if (optionForm.ShowDialog() == DialogResult.OK)
                    {
                        nRangeType = optionForm.RangeType;
                        nStartPage = optionForm.StartPage;
                        nEndPage = optionForm.EndPage;

                        bSetPages = true;
                    }
                    else
                    {
                        MessageBox.Show("영역 설정을 하지 않았습니다.");
                    }
                }
            }
            catch (Exception fe)
            {
                _strErrorMessage = fe.Message;
            }

            return bSetPages;
        }
        /// <summary>
        /// Raised by the progress dialog's stop control; it only sets the flag, and the running
        /// scanner or translator sees it when it next raises an event.
        /// </summary>
        private bool TranslateDlg_FireEvent(object sender, EventArgs e)
        {
            _bStopProcess = true;
            return true;
        }
        /// <summary>
        /// Sends the scan to the scanner for the current host. Both the collecting and the
        /// replacing pass come through here, told apart only by _bReplace.
        /// </summary>
        private bool DoOffice(string strOfficeName, int nRangeType, int nStartPage, int nEndPage)
        {
            bool bDoOffice = false;

            try
            {
                switch (strOfficeName)
                {
                    case "microsoft excel":
                        bDoOffice = DoXls(nRangeType, nStartPage, nEndPage);

                        break;
                    case "microsoft powerpoint":
                        bDoOffice = DoPpt(nRangeType, nStartPage, nEndPage);

                        break;
                    case "microsoft word":
                        bDoOffice = DoDoc(nRangeType, nStartPage, nEndPage);

                        break;
                    default:
                        MessageBox.Show("문서 타입을 알 수 없습니다.");
                        break;
                }
            }
            catch (Exception fe)
            {
                _strErrorMessage = fe.Message;
            }

            return bDoOffice;
        }
        /// <summary>
        /// Scans the active workbook with the Excel scanner over the chosen range; each text it
        /// finds comes back through XlsxEx_FireEvent. A Normal exit returns true, while an
        /// exception or stop exit shows a message and returns false.
        /// </summary>
        private bool DoXls(int nRangeType, int nStartPage, int nEndPage)
        {
            bool bDoXls = false;
            Xlsx.ExitState nExitState = Xlsx.ExitState.Normal;

            XlsxEx xlsxEx = new XlsxEx();
            try
            {
                _Excel.Application application = (_Excel.Application)_applicationObject;
                _Excel.Workbook doc = application.ActiveWorkbook;
                xlsxEx.Init(nRangeType, nStartPage, nEndPage, _bOutSrcAndTgt);
                xlsxEx.FireEvent += new XlsxEx.FireEventHandler(XlsxEx_FireEvent);

                nExitState = xlsxEx.ScanWorkbook(ref doc);
                if (nExitState == Xlsx.ExitState.Exception)
                {
                    MessageBox.Show(xlsxEx.ErrorMessage);
                }
                else if (nExitState == Xlsx.ExitState.StopProcess)
                {
                    MessageBox.Show("중지 버튼을 눌렀습니다.");
                }
                else
                {
                    bDoXls = true;
                }
            }
            catch (Exception fe)
            {
                _strErrorMessage = fe.Message;
            }
            finally
            {
                xlsxEx.FireEvent -= new XlsxEx.FireEventHandler(XlsxEx_FireEvent);
            }

            return bDoXls;
        }
        /// <summary>
        /// Before each text is handled, the current stop flag is pushed into the scanner so it can
        /// end the scan; the handled text is returned through the event arguments as TgtText.
        /// </summary>
        private void XlsxEx_FireEvent(object sender, XlsEventArgs fe)
        {
            try
            {
                (sender as XlsxEx).StopProcess = _bStopProcess;
                string strTgtText = fe.TgtText;
                OfficexEx_FireEvent(fe.SrcText, out strTgtText);
                fe.TgtText = strTgtText;
            }
            catch (Exception excep)
            {
                _strErrorMessage = excep.Message;
            }
        }
        /// <summary>
        /// Same flow as DoXls, for the active presentation with the PowerPoint scanner.
        /// </summary>
        private bool DoPpt(int nRangeType, int nStartPage, int nEndPage)
        {
            bool bDoPpt = false;
            Pptx.ExitState nExitState = Pptx.ExitState.Normal;

            PptxEx pptxEx = new PptxEx();
            try
            {
                _PowerPoint.Application application = (_PowerPoint.Application)_applicationObject;
                _PowerPoint.Presentation doc = application.ActivePresentation;
                pptxEx.Init(nRangeType, nStartPage, nEndPage, _bOutSrcAndTgt);
                pptxEx.FireEvent += new PptxEx.FireEventHandler(PptxEx_FireEvent);

                nExitState = pptxEx.ScanPresentation(ref doc);
                if (nExitState == Pptx.ExitState.Exception)
                {
                    MessageBox.Show(pptxEx.ErrorMessage);
                }
                else if (nExitState == Pptx.ExitState.StopProcess)
                {
                    MessageBox.Show("중지 버튼을 눌렀습니다.");
                }
                else
                {
                    bDoPpt = true;
                }
            }
            catch (Exception fe)
            {
                _strErrorMessage = fe.Message;
            }
            finally
            {
                pptxEx.FireEvent -= new PptxEx.FireEventHandler(PptxEx_FireEvent);
            }

            return bDoPpt;
        }
        /// <summary>
        /// Same role as XlsxEx_FireEvent for the PowerPoint scanner.
        /// </summary>
        private void PptxEx_FireEvent(object sender, PptEventArgs fe)
        {
            try
            {
                (sender as PptxEx).StopProcess = _bStopProcess;
                string strTgtText = fe.TgtText;
                OfficexEx_FireEvent(fe.SrcText, out strTgtText);
                fe.TgtText = strTgtText;
            }
            catch (Exception excep)
            {
                _strErrorMessage = excep.Message;
            }
        }
        /// <summary>
        /// Gets the active document and passes it to DoDocEx, which does the scan; exceptions from
        /// getting the document end up in _strErrorMessage and return false.
        /// </summary>
        private bool DoDoc(int nRangeType, int nStartPage, int nEndPage)
        {
            bool bDoWord = false;

            try
            {
                _Word.Application application = (_Word.Application)_applicationObject;
                _Word.Document document = application.ActiveDocument;

                bDoWord = DoDocEx(ref document, nRangeType, nStartPage, nEndPage);
            }
            catch (Exception fe)
            {
                _strErrorMessage = fe.Message;
            }

            return bDoWord;
        }
        /// <summary>
        /// Same flow as DoXls, using the Word scanner on the given document.
        /// </summary>
        private bool DoDocEx(ref _Word.Document document, int nRangeType, int nStartPage, int nEndPage)
        {
            bool bDoWord = false;
            Docx.ExitState nExitState = Docx.ExitState.Normal;

            DocxEx docxEx = new DocxEx();
            try
            {
                docxEx.Init(nRangeType, nStartPage, nEndPage, _bOutSrcAndTgt);
                docxEx.FireEvent += new DocxEx.FireEventHandler(DocxEx_FireEvent);

                nExitState = docxEx.ScanDocument(ref document);
                if (nExitState == Docx.ExitState.Exception)
                {
                    MessageBox.Show(docxEx.ErrorMessage);
                }
                else if (nExitState == Docx.ExitState.StopProcess)
                {
                    MessageBox.Show("중지 버튼을 눌렀습니다.");
                }
                else
                {
                    bDoWord = true;
                }
            }
            catch (Exception fe)
            {
                _strErrorMessage = fe.Message;
            }
            finally
            {
                docxEx.FireEvent -= new DocxEx.FireEventHandler(DocxEx_FireEvent);
            }

            return bDoWord;
        }
        /// <summary>
        /// Same role as XlsxEx_FireEvent for the Word scanner.
        /// </summary>
        private void DocxEx_FireEvent(object sender, DocEventArgs fe)
        {
            try
            {
                (sender as DocxEx).StopProcess = _bStopProcess;
                string strTgtText = fe.TgtText;
                OfficexEx_FireEvent(fe.SrcText, out strTgtText);
                fe.TgtText = strTgtText;
            }
            catch (Exception excep)
            {
                _strErrorMessage = excep.Message;
            }
        }
        /// <summary>
        /// Shared step for all three scanners. When collecting, it appends the source text and
        /// returns an empty target. When replacing, it returns the translation stored at the
        /// current position, or empty text once past the end, and advances the position either way.
        /// </summary>
        private void OfficexEx_FireEvent(string strSrcText, out string strTgtText)
        {
            strTgtText = "";

            try
            {
                int nProgressRate = 0;

                if (_bReplace == false)
                {
                    _alSrcTexts.Add(strSrcText);
                    // Collection progress just cycles as a count modulo 100, since the total is
                    // not known yet: after 250 texts the bar reads 50.
                    nProgressRate = _alSrcTexts.Count % 100;
                    _TranslateDlg.SetProgressbarRate(nProgressRate);
                    _TranslateDlg.SetLabelText(string.Format("추출중: {0}, {1}", _alSrcTexts.Count, strSrcText));
                }
                else
                {
                    if (_nSrcTextsIndex < _alTgtTexts.Count)
                    {
                        strTgtText = _alTgtTexts[_nSrcTextsIndex].ToString();
                        // Replacement progress is the share handled so far: position 4 of 10 texts
                        // gives (5 * 100) / 10 = 50 percent. The check above keeps Count nonzero
                        // here, so the division cannot divide by zero.
                        nProgressRate = ((_nSrcTextsIndex + 1) * 100) / _alTgtTexts.Count;
                        _TranslateDlg.SetProgressbarRate(nProgressRate);
                        _TranslateDlg.SetLabelText(string.Format("치환중: {0}%, {1}", nProgressRate, strTgtText));
                    }
                    _nSrcTextsIndex++;
                }
            }
            catch (Exception fe)
            {
                _strErrorMessage = fe.Message;
            }
            finally
            {
                _TranslateDlg.Update();
                // DoEvents lets the modeless dialog repaint and process a stop click between
                // texts, which is how _bStopProcess can change during a scan.
                System.Windows.Forms.Application.DoEvents();
            }
        }
        /// <summary>
        /// Translates all collected texts in one call using the language pair at
        /// _nTranLangCodeIndex; results land in _alTgtTexts, passed by ref so the service can
        /// replace the list. Exception and stop exits show a message and return false.
        /// </summary>
        private bool DoTranslate()
        {
            bool bDoTranslate = false;
            Translate.ExitState nExitState = Translate.ExitState.Normal;
            string strApplyNotifyInfo = "";

            try
            {
                nExitState = _TranslatesEx.ArrayTranslate(_TranslatesEx.SrcLangCodes[_nTranLangCodeIndex], _TranslatesEx.TgtLangCodes[_nTranLangCodeIndex], _alSrcTexts, ref _alTgtTexts, ref strApplyNotifyInfo);
                if (nExitState == Translate.ExitState.Exception)
                {
                    MessageBox.Show(_TranslatesEx.ErrorMessage);
                    bDoTranslate = false;
                }
                else if (nExitState == Translate.ExitState.StopProcess)
                {
                    MessageBox.Show("중지 버튼을 눌렀습니다.");
                    bDoTranslate = false;
                }
                else
                {
                    bDoTranslate = true;
                }
            }
            catch (Exception fe)
            {
                _strErrorMessage = fe.Message;
            }

            return bDoTranslate;
        }
        /// <summary>
        /// Progress callback from the array translation: pushes the stop flag into the translator
        /// and shows its rate and current text pair in the dialog.
        /// </summary>
        private void TranslatesEx_Event(object sender, TranslateEventArgs fe)
        {
            try
            {
                (sender as TranslatesEx).StopProcess = _bStopProcess;
                _TranslateDlg.SetProgressbarRate(fe.ProgressRate);
                _TranslateDlg.SetLabelText(string.Format("번역중: {0}%, {1}, {2}", fe.ProgressRate, fe.SrcText, fe.TgtText));
            }
            catch (Exception excep)
            {
                _strErrorMessage = excep.Message;
            }
            finally
            {
                _TranslateDlg.Update();
                System.Windows.Forms.Application.DoEvents();
            }
        }
        /// <summary>
        /// Opens the short-text dialog with the service's language lists; the dialog raises
        /// FireEvent whenever it wants a translation, handled below. The result only reports
        /// whether the dialog closed with OK.
        /// </summary>
        private bool RunSimpleTranslateDlg()
        {
            bool bTranslate = false;

            try
            {
                SimpleTranslateDlg simpleForm = new SimpleTranslateDlg(_TranslatesEx.TranLangCodes, _TranslatesEx.TranLangCodes_Hangule, _TranslatesEx.SrcLangCodes, _TranslatesEx.TgtLangCodes);
                simpleForm.FireEvent += new SimpleTranslateDlg.FireEventHandler(SimpleTranslateDlg_FireEvent);
                if (simpleForm.ShowDialog() == DialogResult.OK)
                {
                    bTranslate = true;
                }
            }
            catch (Exception fe)
            {
                _strErrorMessage = fe.Message;
            }

            return bTranslate;
        }
        /// <summary>
        /// Translates the dialog's current text with its chosen pair and writes the result back
        /// only on success; the boolean goes back to the dialog as the event result.
        /// </summary>
        private bool SimpleTranslateDlg_FireEvent(object sender, EventArgs e)
        {
            bool bTranslate = false;

            SimpleTranslateDlg simpleForm = (SimpleTranslateDlg)sender;
            string strTgtText = "";
            string strApplyNotifyInfo = "";

            try
            {
                bTranslate = _TranslatesEx.SimpleTranslate(simpleForm.SrcLangCode, simpleForm.TgtLangCode, simpleForm.SrcText, ref strTgtText, ref strApplyNotifyInfo);
                if (bTranslate)
                {
                    simpleForm.TgtText = strTgtText;
                }
            }
            catch (Exception excep)
            {
                _strErrorMessage = "SimpleTranslate: " + excep.Message;
            }

            return bTranslate;
        }
        /// <summary>
        /// Opens the user dictionary editor with the service's dictionary languages and word limit,
        /// and wires its five events to the service calls below so each edit reaches the server
        /// while the dialog is open.
        /// </summary>
        private bool RunUserDictEditDlg()
        {
            bool bRun = false;

            try
            {
                UserDictEditDlg userDictEditForm = new UserDictEditDlg(_TranslatesEx.UserDictLangCodes, _TranslatesEx.UserDictLangCodes_Hangule, _TranslatesEx.MaxUserWordCounts);
                userDictEditForm.FireEvent_LoadWordList += new UserDictEditDlg.FireEventHandler(UserDictEditDlg_FireEvent_LoadWordList);
                userDictEditForm.FireEvent_InsertWord += new UserDictEditDlg.FireEventHandler(UserDictEditDlg_FireEvent_InsertWord);
                userDictEditForm.FireEvent_ModifyWord += new UserDictEditDlg.FireEventHandler(UserDictEditDlg_FireEvent_ModifyWord);
                userDictEditForm.FireEvent_DeleteWord += new UserDictEditDlg.FireEventHandler(UserDictEditDlg_FireEvent_DeleteWord);
                userDictEditForm.FireEvent_DeleteWordList += new UserDictEditDlg.FireEventHandler(UserDictEditDlg_FireEvent_DeleteWordList);
                if (userDictEditForm.ShowDialog() == DialogResult.OK)
                {
                    bRun = true;
                }
            }
            catch (Exception fe)
            {
                _strErrorMessage = fe.Message;
            }

            return bRun;
        }
        /// <summary>
        /// Loads the word list for the selected dictionary language into the dialog's FireResults;
        /// on failure the service's message is shown instead.
        /// </summary>
        private bool UserDictEditDlg_FireEvent_LoadWordList(object sender, EventArgs e)
        {
            bool bRun = false;

            UserDictEditDlg userDictEditForm = (UserDictEditDlg)sender;
            string strResults = "";
            string strLoginSuccessMessage = "";

            try
            {
                bRun = _TranslatesEx.LoadUserWordList(userDictEditForm.UserDictLangCode, ref strResults, ref strLoginSuccessMessage);
                if (bRun)
                {
                    userDictEditForm.FireResults = strResults;
                }
                else
                {
                    MessageBox.Show(strLoginSuccessMessage);
                }
            }
            catch (Exception fe)
            {
                _strErrorMessage = fe.Message;
            }

            return bRun;
        }
        /// <summary>
        /// Adds a word using the spelling, part-of-speech and term fields from the dialog; the
        /// service's result text is written back whether or not the call succeeded.
        /// </summary>
        private bool UserDictEditDlg_FireEvent_InsertWord(object sender, EventArgs e)
        {
            bool bRun = false;

            UserDictEditDlg userDictEditForm = (UserDictEditDlg)sender;
            string strResults = "";

            try
            {
                bRun = _TranslatesEx.InsertUserWord(userDictEditForm.UserDictLangCode, userDictEditForm.UserSpell, userDictEditForm.UserPumsa, userDictEditForm.UserTerm, ref strResults);
                userDictEditForm.FireResults = strResults;
            }
            catch (Exception fe)
            {
                _strErrorMessage = fe.Message;
            }

            return bRun;
        }
        /// <summary>
        /// Same as the insert handler but calls ModifyUserWord; FireResults is always updated with
        /// the service's reply.
        /// </summary>
        private bool UserDictEditDlg_FireEvent_ModifyWord(object sender, EventArgs e)
        {
            bool bRun = false;

            UserDictEditDlg userDictEditForm = (UserDictEditDlg)sender;
            string strResults = "";

            try
            {
                bRun = _TranslatesEx.ModifyUserWord(userDictEditForm.UserDictLangCode, userDictEditForm.UserSpell, userDictEditForm.UserPumsa, userDictEditForm.UserTerm, ref strResults);
                userDictEditForm.FireResults = strResults;
            }
            catch (Exception fe)
            {
                _strErrorMessage = fe.Message;
            }

            return bRun;
        }
        /// <summary>
        /// Deletes one word, identified by spelling within the selected language, and passes the
        /// reply back.
        /// </summary>
        private bool UserDictEditDlg_FireEvent_DeleteWord(object sender, EventArgs e)
        {
            bool bRun = false;

            UserDictEditDlg userDictEditForm = (UserDictEditDlg)sender;
            string strResults = "";

            try
            {
                bRun = _TranslatesEx.DeleteUserWord(userDictEditForm.UserDictLangCode, userDictEditForm.UserSpell, ref strResults);
                userDictEditForm.FireResults = strResults;
            }
            catch (Exception fe)
            {
                _strErrorMessage = fe.Message;
            }

            return bRun;
        }
        /// <summary>
        /// Deletes several words at once from the dialog's spelling list and passes the reply back.
        /// </summary>
        private bool UserDictEditDlg_FireEvent_DeleteWordList(object sender, EventArgs e)
        {
            bool bRun = false;

            UserDictEditDlg userDictEditForm = (UserDictEditDlg)sender;
            string strResults = "";

            try
            {
                bRun = _TranslatesEx.DeleteUserWordList(userDictEditForm.UserDictLangCode, userDictEditForm.UserSpellList, ref strResults);
                userDictEditForm.FireResults = strResults;
            }
            catch (Exception fe)
            {
                _strErrorMessage = fe.Message;
            }

            return bRun;
        }
        /// <summary>
        /// Shows the option dialog with the current settings. On OK, turning the user dictionary on
        /// sets the service's UserDict to the signed-in email and turning it off clears it, and the
        /// source-and-target output flag is stored for the next scanner Init.
        /// </summary>
        private bool RunOptionDlg()
        {
            bool bRun = false;

            try
            {
                OptionDlg optionForm = new OptionDlg(_bUsedUserDict, _bOutSrcAndTgt);
                if (optionForm.ShowDialog() == DialogResult.OK)
                {
                    _bUsedUserDict = optionForm.UsedUserDict;
                    if(_bUsedUserDict)
                    {
                        _TranslatesEx.UserDict = _strEmail;
                    }
                    else
                    {
                        _TranslatesEx.UserDict = "";
                    }
                    _bOutSrcAndTgt = optionForm.OutSrcAndTgt;
                    bRun = true;
                }
            }
            catch (Exception fe)
            {
                _strErrorMessage = fe.Message;
            }

            return bRun;
        }
    }
}
