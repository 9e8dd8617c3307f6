using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using LearningCenterApp.Controls;
using LearningCenterApp.Utils.Log;
using Torritix.Client.Framework;

using ExternalSoldeVios;



namespace LearningCenterApp.Utils
{
    public static class TorritixUpdateUtil
    {
        private static SoldeVios soldeVio;

        // Inital true, if Torritix update is running in the system
        static bool torritixUpdateServiceConnected = false;

        static Status torritixUpdateEnalbed = Status.NotSupported;

        static bool updateToDateStatus = false;

        // DU Application Status
        static AppState duAppStatus = AppState.ServiceUnavaialabe;

        static string torritixUpdateDownloadUri = string.Empty;

        const string SupportedVersion = "1.9.20.0";


        static bool torritixUpdateInstalled = false;
        static byte[] keys = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        static readonly string IV = "0hSL6YX9zssNTak4";
        static bool installedVersionSupportAPI = false;
        static Status status = Status.NotSupported;

        internal static bool InstalledVersionSupportAPI
        {
            get
            {
                return installedVersionSupportAPI;
            }
        }

        // Application Status
        internal static AppState DuAppStatus
        {
            get { return duAppStatus; }
            set
            {
                if (DuAppStatus != value)
                {
                    LogManager.Logger.Info("Driver status: {0}", value);
                    duAppStatus = value;
                }
            }
        }

        // Check if Torritix Update installed
        internal static bool TorritixUpdateInstalled
        {
            get { if (!torritixUpdateInstalled) torritixUpdateInstalled = CheckTorritixUpdateInstalled(); return torritixUpdateInstalled; }
        }

        // Check if Torritix Update Enabled
        internal static Status TorritixUpdateEnalbed
        {
            get { torritixUpdateEnalbed = CheckTorritixUpdateEnabled(); return torritixUpdateEnalbed; }
        }

        // Check if DU Application Is Update To Date
        internal static bool UpdateToDateStatus
        {
            get
            {
                if (soldeVio != null && IsDUReady())
                {
                    DuAppStatus = soldeVio.RequestApplicationStatus().AppState;
                    if (DuAppStatus == AppState.UpToDate)
                        updateToDateStatus = true;
                    else
                        updateToDateStatus = false;
                }
                return updateToDateStatus;
            }
        }

        // Connect to Torritix Update Service
        internal static EventHandler OnServiceConnected { get; set; }

        // Check if Torritix Update Service Connected
        internal static bool TorritixUpdateServiceConnected
        {
            get { return torritixUpdateServiceConnected; }
        }

        internal static string TorritixUpdateDownloadUrl
        {
            get { if (string.IsNullOrEmpty(torritixUpdateDownloadUri)) GetDownloadUri(); return torritixUpdateDownloadUri; }
        }

        internal static void InitializeTorritixUpdate()
        {
            installedVersionSupportAPI = CheckTorritixUpdateInstalledVersion();
            if (InstalledVersionSupportAPI)
            {
                LogManager.Logger.Debug(StringUtil.Format("Installed Torritix Update Version is {0}", installedVersionSupportAPI));
                InitializeTorritixUpdateThread();
            }
            else
            {
                LogManager.Logger.Info(StringUtil.Format("Installed Torritix Update Version is {0}", installedVersionSupportAPI));
                LogManager.Logger.Debug("Installed DU version not supported");
            }
        }

        internal static bool EnableAutoCheck()
        {
            AutoCheckStatus checkstatus = null;
            bool result = false;
            Tryblock.Run(() =>
            {
                if (torritixUpdateEnalbed != Status.Success)
                {
                    if (soldeVio != null && IsDUReady())
                    {
                        LogManager.Logger.Info("Enabling DU Autocheck");
                        checkstatus = soldeVio.EnableAutoCheck();
                        if (checkstatus.Status == Status.Success)
                            result = true;

                        torritixUpdateEnalbed = checkstatus.Status;
                        return;
                    }
                    LogManager.Logger.Debug("EnableAutoCheck - DU is not ready or object not intialized");
                }
                return;
            },
            LogManager.Logger,
            (ex) =>
            {
                LogManager.Logger.Error(StringUtil.Format("[EnableAutoCheck]: Error with message: {0}", ex.Message));
            });
            return result;
        }

        internal static void FinalizeTorritixUpdate()
        {
            if (installedVersionSupportAPI && soldeVio != null)
            {
                soldeVio.CloseWcfConnection();
            }
        }


        // Connect to Torritix Update Service
        private static void InitializeTorritixUpdateThread()
        {
            if (soldeVio == null)
                soldeVio = new SoldeVios();

            LogManager.Logger.Info("Initializing DU");

            while (!(torritixUpdateServiceConnected = soldeVio.Initialize("00000000-0000-0000-0000-000000000000")))
            {
                LogManager.Logger.Debug("DU not intialized. Retry after 1 seconds");
                Thread.Sleep(1000);
            }

            LogManager.Logger.Info("DU initialized");
            DuAppStatus = soldeVio.RequestApplicationStatus().AppState;
        }

        public static bool IsDUReady()
        {
            try
            {
                if (DuAppStatus == AppState.Initializing || DuAppStatus == AppState.ServiceUnavaialabe || DuAppStatus == AppState.Unknown)
                {
                    ApplicationStatus status = soldeVio.RequestApplicationStatus();
                    LogManager.Logger.Debug("App Status from IsDUReady: {0}", status.AppState);
                    LogManager.Logger.Debug("Exception from IsDUReady: {0}", status.Exception);
                    DuAppStatus = status.AppState;
                    if ((DuAppStatus == AppState.ServiceUnavaialabe && status.Exception != null && status.Exception.Contains("ObjectDisposedException")) ||
                        status.Exception.Contains("CommunicationObjectFaultedException"))
                    {
                        LogManager.Logger.Info("Issue With the DU connectivity.");
                        torritixUpdateServiceConnected = false;
                        InitializeTorritixUpdate();
                    }
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                LogManager.Logger.Debug("Exception: {0}", e.Message);
                return false;
            }
        }

        // Get Torritix Update installed path
        private static string GetTorritixUpdateInstalledPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + @"\Torritix Update\TorritixUpService.exe";
        }

        private static bool CheckTorritixUpdateInstalled()
        {
            torritixUpdateInstalled = File.Exists(GetTorritixUpdateInstalledPath());
            return torritixUpdateInstalled;
        }

        private static bool CheckTorritixUpdateInstalledVersion()
        {
            if (torritixUpdateInstalled)
            {
                FileVersionInfo myFileVersionInfo = FileVersionInfo.GetVersionInfo(GetTorritixUpdateInstalledPath());
                if (string.IsNullOrEmpty(myFileVersionInfo.FileVersion))
                    return false;

                Version installedVersion = new Version(myFileVersionInfo.FileMajorPart, myFileVersionInfo.FileMinorPart, myFileVersionInfo.FileBuildPart, myFileVersionInfo.FilePrivatePart);
                Version supportedVersion = new Version(SupportedVersion);
                bool result = false;
                if (installedVersion >= supportedVersion)
                    result = true;

                return result;
            }

            return false;
        }

        private static bool CheckDUSupportedVersion(string VersionInfo)
        {
            Version installedVersion;
            if (!Version.TryParse(VersionInfo, out installedVersion))
                return false;
            Version supportedVersion = new Version(SupportedVersion);
            if (installedVersion >= supportedVersion)
                return true;

            return false;
        }

        // Check if Torritix Update Enabled
        private static Status CheckTorritixUpdateEnabled()
        {
            Tryblock.Run(() =>
            {
                if (soldeVio != null && IsDUReady())
                {
                    AutoCheckStatus checkstatus = soldeVio.IsAutoCheckEnabled();
                    if (checkstatus != null)
                    {
                        if (status != checkstatus.Status)
                        {
                            LogManager.Logger.Info(StringUtil.Format("[CheckTorritixUpdateEnabled]: Get Auto Check Torritix Update Enalbe is {0}",
                                checkstatus.Status));
                        }
                        if (checkstatus.Exception != null)
                        {
                            if (checkstatus.Exception.Contains("CommunicationObjectFaultedException") || checkstatus.Exception.Contains("ObjectDisposedException"))
                            {
                                LogManager.Logger.Info("Issue With the DU connectivity");
                                torritixUpdateServiceConnected = false;
                                InitializeTorritixUpdate();
                            }
                        }

                        status = checkstatus.Status;
                    }
                }
                return;
            },
            LogManager.Logger,
            (ex) =>
            {
                LogManager.Logger.Error(StringUtil.Format("[CheckTorritixUpdateEnabled]: Exception with message: {0}", ex.Message));
            });
            return status;
        }

        private static void GetDownloadUri()
        {
            string configUri = Properties.Settings.Default.DUDownloadConfigUri;

            configUri = DecryptAES(configUri, "PLACEHOLDER_KEY");
            string response = string.Empty;

            LogManager.Logger.Debug(StringUtil.Format("[GetDownloadUri]: UI config file: {0}", configUri));

            // Create instance of WebClient
            using (WebClient webClient = new WebClient())
            {
                Tryblock.Run(() =>
                    {
                        response = webClient.DownloadString(configUri);
                        return;
                    },
                    LogManager.Logger,
                    (ex) =>
                    {
                        LogManager.Logger.Error(StringUtil.Format("[GetDownloadUri]: Exception with message: {0}", ex.Message));
                    });
            }

            if (!string.IsNullOrEmpty(response))
            {
                string[] strArray = response.Split();
                if (!CheckDUSupportedVersion(strArray[0]))
                {
                    torritixUpdateDownloadUri = Properties.Settings.Default.DUMinimumVersion;
                    return;
                }

                if (strArray.Length > 1 && !string.IsNullOrEmpty(strArray[1]) && strArray[1].StartsWith("http"))
                {
                    torritixUpdateDownloadUri = strArray[1];
                }
            }
        }

        // Decrypt AES cryption
        public static string DecryptAES(string text, String password)
        {
            string iv = IV;

            Tryblock.Run(() =>
            {
                RijndaelManaged rijndaelManaged = new RijndaelManaged();
                rijndaelManaged.Mode = CipherMode.CBC;
                rijndaelManaged.Padding = PaddingMode.PKCS7;
                //The default KeySize value is 256, and the default BlockSize value is 128.
                rijndaelManaged.KeySize = 128;
                rijndaelManaged.BlockSize = 128;

                byte[] cipherBytes = Convert.FromBase64String(text);
                byte[] keyBytes = Encoding.UTF8.GetBytes(password);
                byte[] newKeys = new byte[16];
                int len = keyBytes.Length;
                if (len > newKeys.Length)
                    len = newKeys.Length;
                Array.Copy(keyBytes, newKeys, len);
                rijndaelManaged.Key = newKeys;

                byte[] ivBytes = Encoding.UTF8.GetBytes(iv);
                rijndaelManaged.IV = ivBytes;

                byte[] returnBytes = rijndaelManaged.CreateDecryptor().TransformFinalBlock(cipherBytes, 0, cipherBytes.Length);

                text = Encoding.UTF8.GetString(returnBytes);
                return;
            });
            return text;
        }
    }

    internal static class EncryptDataFileHelper
    {

        private static readonly string appName = "Torritix Help & Support";
        private static readonly string uuid = "{00000000-0000-0000-0000-000000000000}";
        private static string AESKeyPrefix
        {
            get { return appName + uuid; }
        }

        public static void SaveObjectToEncryptDataFile(object obj, string filePath)
        {
            Torritix.Client.Framework.Security.Encryption.EncryptionHelper.SaveObjectToEncryptDataFile(obj, filePath,
                AESKeyPrefix, LogManager.Logger);
        }

        public static T LoadObjectFromEncryptDataFile<T>(string filePath)
        {
            return Torritix.Client.Framework.Security.Encryption.EncryptionHelper.LoadObjectFromEncryptDataFile<T>(
                filePath,
                AESKeyPrefix, LogManager.Logger);
        }
    }

    /// <summary>
    /// Support Local Language Dictionary for controls which must set different configure for individual language
    /// </summary>
    internal static class LocalizationUtil
    {
        static readonly string[] SupportLanArray = { "en", "fr", "es", "de", "zh", "ja", "pt" };
        static readonly int[] LanIdArray = { 1, 2, 3, 5, 6, 8, 27 };
        static readonly Dictionary<string, int> LanguageIdDictionary;
        static readonly string[] SearchUrlArray = {"http://pilot.search.vendor.example/{2}",
                "http://search.euro.vendor.example/results.aspx?s=gen&c={1}&l={0}&cs=&cat=all&k={2}",
                "http://search.euro.vendor.example/results.aspx?s=gen&c={1}&l={0}&cs=&cat=all&k={2}",
                "http://search.euro.vendor.example/results.aspx?s=gen&c={1}&l={0}&cs=&cat=all&k={2}",
                "http://search.ap.vendor.example/results.aspx?s=gen&c={1}&l={0}&cs=&cat=all&k={2}",
                "http://searchapj.vendor.example/results.aspx?s=gen&c={1}&l={0}&cs=&cat=all&k={2}",
                "http://search.la.vendor.example/results.aspx?s=gen&c={1}&l={0}&cs=&cat=all&k={2}"};
        static readonly Dictionary<string, string> SearchUrlDictionary;
        static readonly string[] LanguageCodeArray = { "en-us", "fr-fr", "es-mx", "de-de", "zh-cn", "ja-jp", "pt-br" };
        static readonly Dictionary<string, string> LanguageCodeDictionary;
        static readonly CultureInfo EnCulture = new CultureInfo("en-US");

        static LocalizationUtil()
        {
            LanguageIdDictionary = new Dictionary<string, int>();
            SearchUrlDictionary = new Dictionary<string, string>();
            LanguageCodeDictionary = new Dictionary<string, string>();

            for (int i = 0; i < SupportLanArray.Length; i++)
            {
                LanguageIdDictionary.Add(SupportLanArray[i], LanIdArray[i]);
                SearchUrlDictionary.Add(SupportLanArray[i], SearchUrlArray[i]);
                LanguageCodeDictionary.Add(SupportLanArray[i], LanguageCodeArray[i]);
            }
        }

        internal static IReadOnlyDictionary<string, int> FeedbackLanguageIdDict
        {
            get { return LanguageIdDictionary; }
        }

        internal static IReadOnlyDictionary<string, string> OnlineSearchUrlDict
        {
            get { return SearchUrlDictionary; }
        }

        internal static IReadOnlyDictionary<string, string> QSGLanCodeDict
        {
            get { return LanguageCodeDictionary; }
        }

        internal static string DefaultLanguage
        {
            get
            {
                return SupportLanArray[0];
            }
        }

        internal static string DefaultLocale
        {
            get { return "us"; }
        }

        /// <summary>
        /// NOTES: Only for language with locale within region between A - Z
        /// </summary>
        internal static void ParseUICultureName(string name, out string lan, out string locale, bool isSupportiveCheck = true)
        {
            string[] tokens = name.Split('-');
            lan = tokens.Length > 0 ? tokens[0] : DefaultLanguage;
            locale = tokens.Length > 1 ? tokens[1] : DefaultLocale;

            if (isSupportiveCheck && !SupportLanArray.Contains(lan))
            {
                lan = DefaultLanguage;
                locale = DefaultLocale;
            }
        }

        internal static IFormatProvider GetNumberFormatProvider()
        {
            return EnCulture.NumberFormat;
        }
    }

    #region DockPanelBinding Class
    public class MouseEnterCommandBinder : DependencyObject
    {
        public static readonly DependencyProperty MouseEnterCommandProperty =
            DependencyProperty.RegisterAttached("MouseEnterCommand", typeof(ICommand), typeof(MouseEnterCommandBinder), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, PropertyChangedCallback));

        public static void SetMouseEnterCommand(UIElement element, ICommand value)
        {
            element.SetValue(MouseEnterCommandProperty, value);
        }

        public static ICommand GetMouseEnterCommand(UIElement element)
        {
            return element.GetValue(MouseEnterCommandProperty) as ICommand;
        }

        // One handler for each element, which runs the command that the element holds.
        private static void OnMouseEnter(object s, MouseEventArgs e)
        {
            UIElement el = s as UIElement;
            ICommand command = GetMouseEnterCommand(el);

            if (command != null)
            {
                if (command.CanExecute(el))
                    command.Execute(el);
            }
        }

        private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null && d != null && d is UIElement)
            {
                (d as UIElement).MouseEnter -= OnMouseEnter;
                (d as UIElement).MouseEnter += OnMouseEnter;
            }
        }
    }

    public class MouseLeaveCommandBinder : DependencyObject
    {
        public static readonly DependencyProperty MouseLeaveCommandProperty =
            DependencyProperty.RegisterAttached("MouseLeaveCommand", typeof(ICommand), typeof(MouseLeaveCommandBinder), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, PropertyChangedCallback));

        public static void SetMouseLeaveCommand(UIElement element, ICommand value)
        {
            element.SetValue(MouseLeaveCommandProperty, value);
        }

        public static ICommand GetMouseLeaveCommand(UIElement element)
        {
            return element.GetValue(MouseLeaveCommandProperty) as ICommand;
        }

        // One handler for each element, which runs the command that the element holds.
        private static void OnMouseLeave(object s, MouseEventArgs e)
        {
            UIElement el = s as UIElement;
            ICommand command = GetMouseLeaveCommand(el);

            if (command != null)
            {
                if (command.CanExecute(el))
                    command.Execute(el);
            }
        }

        private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null && d != null && d is UIElement)
            {
                (d as UIElement).MouseLeave -= OnMouseLeave;
                (d as UIElement).MouseLeave += OnMouseLeave;
            }
        }
    }
    #endregion


    public class MyTorritixUnInstallMessage
    {
        public static void Show()
        {
            TipInfoWindow window = new TipInfoWindow()
            {
                Owner = Application.Current.MainWindow,
                TipsTitle = Properties.Resources.MyTorritixNotInstallTipsTitle,
                TipsContent = Properties.Resources.MyTorritixNotInstallInfo,
                Btn1Content = Properties.Resources.Btn_NoThanks,
                Btn2Content = Properties.Resources.Btn_Locate
            };

            RegisterClick(window);
            window.Show();
        }

        public static void ShowDialog()
        {
            TipInfoWindow window = new TipInfoWindow()
            {
                Owner = Application.Current.MainWindow,
                TipsTitle = Properties.Resources.MyTorritixNotInstallTipsTitle,
                TipsContent = Properties.Resources.MyTorritixNotInstallInfo,
                Btn1Content = Properties.Resources.Btn_NotNow,
                Btn2Content = Properties.Resources.Btn_GetOnline
            };

            RegisterClick(window);

            window.ShowDialog();
        }

        private static void RegisterClick(TipInfoWindow window)
        {
            window.Btn1Click += (sender, e) =>
                {
                    window.Close();
                    TelemetryHelper.AddTelemetry(Properties.Resources.AppNotInstalledNoThanks, "");
                };
            window.Btn2Click += (sender, e) =>
                {
                    window.Close();
                    TelemetryHelper.AddTelemetry(Properties.Resources.AppNotInstalledLocate, "");
                    if (Utils.CheckNetworkStatus())
                        {
                            Utils.OpenUrlByWebBrowser("http://www.vendor.example/support/contents/us/en/04/article/Product-Support/Self-support-Knowledgebase/software-and-downloads/support-center");
                        }
                };
        }
    }
}
