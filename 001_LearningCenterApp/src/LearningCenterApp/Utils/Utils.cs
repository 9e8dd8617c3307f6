/*
 * Static helpers for the WPF app. They build per-machine data, temp and self-update paths, create
 * data files on first use and give the current Windows user full control over them, and store or
 * load objects through an encrypted-file helper. They also measure DPI and resolution scaling,
 * check connectivity before opening URLs, and walk visual trees and inline text.
 * PrepareFilenameWithGrantAccess ties several of these together: it joins a name onto
 * UserDataPath, creates the file and calls GrantAccess when the file is missing, and for the
 * cache-data file compares the stored application version with the running assembly's version.
 * Process-wide state lives in static fields, namely the cached DPI factor and the appTelemetryMark
 * flag. Most methods run their work through Tryblock.Run with a logging error callback, so a
 * failure yields a default value instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using Torritix.Client.Contracts;
using Torritix.Client.Framework;
using Torritix.Client.LearningCenter.UI.Plugins.DeviceInfo.Repositories;
using Torritix.Tribbles.Common.Logging;
using LearningCenterApp.Constants;
using LearningCenterApp.Controller;
using LearningCenterApp.Controls;
using LearningCenterApp.Enum;
using LearningCenterApp.Repositories;
using LearningCenterApp.Utils.Log;


namespace LearningCenterApp.Utils
{
    /// <summary>
    /// To create the path and the privilege.
    /// </summary>
    public static class Utils
    {
        private static object dataLock = new Object();
        /// <summary>
        /// Negative value is the "not yet measured" sentinel; DpiFactor replaces it on first read
        /// and keeps the result for the rest of the process.
        /// </summary>
        private static float dpiFactor = -1.0f;
		private static string deviceInfoFile = "DeviceInfo.xml";
        /// <summary>
        /// Stays true until PrepareFilenameWithGrantAccess has handled the cache-data file; once
        /// cleared, later calls for an existing cache file skip reloading it and comparing
        /// versions.
        /// </summary>
        private static bool appTelemetryMark = true;       

        /// <summary>
        /// Adds an Allow rule granting FullControl to the current user's SID on the ACL at
        /// fullPath. ObjectInherit and ContainerInherit with NoPropagateInherit let items directly
        /// below inherit the rule but not their descendants. Errors are only logged, so the caller
        /// continues either way.
        /// </summary>
        private static void GrantAccess(string fullPath)
        {
            Tryblock.Run(() =>
            {
                DirectoryInfo dInfo = new DirectoryInfo(fullPath);
                DirectorySecurity dSecurity = dInfo.GetAccessControl();
                dSecurity.AddAccessRule(new FileSystemAccessRule(WindowsIdentity.GetCurrent().User,
                    FileSystemRights.FullControl, InheritanceFlags.ObjectInherit | InheritanceFlags.ContainerInherit, PropagationFlags.NoPropagateInherit, AccessControlType.Allow));
                dInfo.SetAccessControl(dSecurity);
            }, LogManager.Logger, (excp) =>
            {
                string exMsg = "Failed to grant access to " + fullPath + ". \r\n\r\n(This message is shown only once).\r\n" + excp.Message;
                LogManager.Logger.Error("GrantAccess error: " + exMsg);
            });
        }

        public static string UserDataPath
        {
            get
            {
                // Machine-wide folder under CommonApplicationData ending in
                // BasicConstant.ServiceName, shared by all users. That sharing is why files
                // created here get an explicit rule for the current user. The getter does not
                // create the folder.
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Torritix", BasicConstant.ServiceName);
            }
        }

        /// <summary>
        /// Get the temp path
        /// </summary>
        public static string TempPath
        {
            get
            {
                // Per-user temp location, also not created by this getter.
                return Path.Combine(Path.GetTempPath(), "Torritix", BasicConstant.ServiceName);
            }
        }

        /// <summary>
        ///  C:\Windows\Temp\{ServiceName}\SelfUpdateContractDate.bat
        /// </summary>
        public static string SelfUpdateDataPath
        {
            get
            {
                // Unlike the other path getters, this one creates the folder under the Windows
                // directory's Temp on every read if it is missing, so the returned file's
                // directory always exists.
                String folderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), @"Temp\" + BasicConstant.ServiceName);

                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }

                // The file name comes from the selfupdateCacheDateFile constant declared further
                // down; as a const its position in the class does not matter.
                return Path.Combine(folderPath, selfupdateCacheDateFile);
            }
        }

        public static string DeviceInfoDataFile
        {
            get
            {
                // Reading this property creates an empty DeviceInfo.xml and grants access when the
                // file is absent; the name never matches the cache-data name, so the telemetry
                // branch never runs here.
                return PrepareFilenameWithGrantAccess(deviceInfoFile);
            }
        }

        public static float DpiFactor
        {
            get
            {
                // Measured once per process and not locked; concurrent first reads would each
                // compute the same value.
                if (dpiFactor < 0)
                {
                    float pixelNumber = 1.0f;

                    // Graphics for the desktop (IntPtr.Zero) gives the screen DPI. The smaller of
                    // the two axes is used, and the factor is 96 divided by it: 144 DPI gives
                    // 0.667, 96 DPI gives 1.0.
                    using (Graphics grfx = Graphics.FromHwnd(IntPtr.Zero))
                    {
                        float dpiXAxis = grfx.DpiX;
                        float dpiYAxis = grfx.DpiY;
                        pixelNumber = Math.Min(dpiXAxis, dpiYAxis);
                        dpiFactor = 96.0f / pixelNumber;
                    }
                }

                return dpiFactor;
            }
        }

        /// <summary>
        /// resolution factor, which give a scale to support resolution 1280*768 etc. For detailed window looks fine
        /// </summary>
        internal static double ResolutionFactor
        {
            get
            {
                // Returned unchanged if the native call throws.
                double factor = 1.0;
                Tryblock.Run(() =>
               {
                   NativeMethods.DEVMODE dm = new NativeMethods.DEVMODE();
                   dm.dmDeviceName = new String(new char[32]);
                   dm.dmFormName = new String(new char[32]);
                   // dmSize must hold the structure's marshalled size, and both name fields are
                   // pre-filled to 32 characters, before EnumDisplaySettings will fill the struct.
                   dm.dmSize = (short)Marshal.SizeOf(dm);
                   // A null device name selects the current display, and -1 is the Win32
                   // ENUM_CURRENT_SETTINGS mode.
                   NativeMethods.EnumDisplaySettings(null, -1, ref dm);

                   // Physical pixel width divided by WPF's width in device-independent units. At
                   // 150% scaling a 1920-pixel screen reports 1280, giving 1.5.
                   factor = dm.dmPelsWidth / SystemParameters.PrimaryScreenWidth;
               }
                , LogManager.Logger, ex => LogManager.Logger.Error("There's an exception occurred when try to get the resolution setting. {0}", ex.Message));
                return factor;
            }
        }

        public static void DoDataSerializeWork<T>(string fileName, object graph)
        {
            // Exceptions from the encrypting write are logged and swallowed, so callers cannot
            // tell that the save failed.
            Tryblock.Run(() => EncryptDataFileHelper.SaveObjectToEncryptDataFile(graph, fileName),
                LogManager.Logger, ex => LogManager.Logger.Error("DoDataSerializeWork" + ex.Message));
        }

        public static void DoDataDeserializeWork<T>(string fileName, out T graph)
        {
            try
            {
                // A missing file and a zero-length file, such as one just created by
                // PrepareFilenameWithGrantAccess, both yield default(T) instead of an error.
                if (File.Exists(fileName) && new FileInfo(fileName).Length > 0)
                {
                    graph = EncryptDataFileHelper.LoadObjectFromEncryptDataFile<T>(fileName);
                }
                else
                {
                    graph = default(T);
                }
            }
            catch (Exception e)
            {
                LogManager.Logger.Error("DoDataDeserializeWork " + e.Message);
                // A load failure also ends as default(T), null for reference types, so callers
                // must handle null.
                graph = default(T);
            }
        }

        public static bool IsConnectedToInternet()
        {
            int Desc = 0;
            // Only the boolean result is used; the connection-flags output is discarded.
            return NativeMethods.InternetGetConnectedState(out Desc, 0);
        }

        public static string FindResourceString(string resourceKey)
        {
            string retString = string.Empty;
            Tryblock.Run(() =>
            {
                // Looks the key up twice; any resource type is turned into text through ToString,
                // and an unknown key leaves the empty string.
                if (Application.Current.TryFindResource(resourceKey) != null)
                {
                    retString = Application.Current.TryFindResource(resourceKey).ToString();
                }

            }
            , LogManager.Logger, ex => { retString = string.Empty; LogManager.Logger.Error(string.Format("Find string {0} error : {1}", resourceKey, ex.Message)); });

            return retString;
        }

        /// <summary>
        /// Check the internet statue and show the network check window if the internet is disconnect
        /// </summary>
        public static bool CheckNetworkStatus()
        {
            // Only INTERNET_CONNECTION_NULL counts as offline. This check goes through
            // NetWorkStatus, while the URL openers use IsConnectedToInternet.
            if (NetWorkStatus.GetNetWorkStatus() != ConnectStatus.INTERNET_CONNECTION_NULL)
            {
                return true;
            }
            else
            {                
                OfflineMessage.Show();
                return false;
            }
        }

        /// <summary>
        /// Open the url
        /// </summary>
        /// <param name="url"></param>
        public static void OpenUrlWithIE(string url)
        {
            LogManager.Logger.Debug("[OpenUrlWithIE] Open url: {0}", url);
            // When offline, the offline message is shown and nothing is opened.
            if (!Utils.IsConnectedToInternet())
            {
                {                    
                    OfflineMessage.Show();
                }

                return;
            }

            // mailto: links go to the shell so the default mail handler opens them. The prefix
            // check is case-sensitive.
            if (url.StartsWith("mailto:"))
            {
                Process.Start(url);
            }
            else
            {
                Tryblock.Run(() =>
                {
                    MainwindowReplacement mainWindow = Application.Current.MainWindow as MainwindowReplacement;
                    if (mainWindow != null)
                    {
                        // The page opens in an in-app window owned by the main window and sized
                        // from it. A 1200x800 main window gives 1140x720. If the main window is
                        // not a MainwindowReplacement, nothing opens and nothing is logged.
                        PopupWebPageWindow win = new PopupWebPageWindow(url);
                        win.Width = (int)(mainWindow.Width * 0.95);
                        win.Height = (int)(mainWindow.Height * 0.90);
                        win.Owner = mainWindow;
                        win.Show();
                    }
                },
                LogManager.Logger
                ,
                ex => LogManager.Logger.Error("[INFO] Open IE error" + ex.Message));
            }
        }

        public static void OpenUrlByWebBrowser(string url)
        {
            LogManager.Logger.Debug("[OpenUrlByWebBrowser] Open url: {0}", url);
            if (!Utils.IsConnectedToInternet())
            {
                {                    
                    OfflineMessage.Show();
                }
                return;
            }
            // Hands any URL to the shell's default handler, after the same connectivity check.
            Process.Start(url);
        }

        public static string PrepareFilenameWithGrantAccess(string filename)
        {
            // Full four-part assembly version string, compared with the version stored in the
            // cache data.
            string version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            string cacheDataFileName = "CacheData.dat";
            // The UserDataPath folder is not created here. If it is missing, the FileStream below
            // throws, the error is logged and the path is still returned.
            string fileLocation = Path.Combine(UserDataPath, filename);
            try
            {
                if (!File.Exists(fileLocation))
                {
                    // Creates a zero-length file and closes it at once; DoDataDeserializeWork
                    // later reads that empty file as "no data".
                    new FileStream(fileLocation, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite).Close();
                    GrantAccess(fileLocation);
                    // On first creation of the cache file, the current version is recorded and the
                    // launch-sent flag is set false and saved.
                    if (filename == cacheDataFileName)
                    {
                        appTelemetryMark = false;
                        CacheDataController.GetInstance().CacheData.ApplicationVersion = version;
                        CacheDataController.GetInstance().CacheData.AppTelemetryLaunchOrNot = false;
                        CacheDataController.GetInstance().SaveCacheData();
                    }
                }
                else
                {
                    // For an existing file, the cache is loaded and compared only while
                    // appTelemetryMark is still set.
                    if (appTelemetryMark && filename == cacheDataFileName)
                    {
                        CacheDataController.GetInstance().LoadCacheData(fileLocation);
                        string cacheVersion = CacheDataController.GetInstance().CacheData.ApplicationVersion;
                        // If either version is empty, the mark stays true, so the next call for
                        // the cache file tries again.
                        if (!string.IsNullOrEmpty(cacheVersion) && !string.IsNullOrEmpty(version))
                        {
                            // On a mismatch after trimming, the new version is stored with the
                            // flag reset. The launch event is then sent on the next process start,
                            // when the versions match and the flag is false.
                            if (version.Trim() != cacheVersion.Trim())
                            {

                                appTelemetryMark = false;
                                LogManager.Logger.Debug("The app version is different with cached version,refresh the cache data!");

                                CacheDataController.GetInstance().CacheData.ApplicationVersion = version;
                                CacheDataController.GetInstance().CacheData.AppTelemetryLaunchOrNot = false;
                                CacheDataController.GetInstance().SaveCacheData();
                            }
                            else
                            {
                                appTelemetryMark = false;
                                // The launch event is sent once per stored version; persisting
                                // true stops repeats in later processes.
                                if (!CacheDataController.GetInstance().CacheData.AppTelemetryLaunchOrNot)
                                {
                                    TelemetryHelper.AddTelemetry(Properties.Resources.AppLanchTimesEvent, null, AppTelemetryEventObjEnum.CustomEventObj);
                                    CacheDataController.GetInstance().CacheData.AppTelemetryLaunchOrNot = true;
                                    CacheDataController.GetInstance().SaveCacheData();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.Logger.Error("PrepareFilenameWithGrantAccess error: " + ex.Message);
            }

            return fileLocation;
        }

        /// <summary>
        /// Discover the ancestor of the visual elment
        /// </summary>
        /// <param name="originVisual"></param>
        /// <param name="relativeAncestors"></param>
        public static void FindAncestor(DependencyObject originVisual, List<DependencyObject> relativeAncestors)
        {
            // Appends ancestors nearest first to the caller's list without clearing it. It stops
            // after adding the first UserControl, or at the root. A Button in a Grid in a
            // UserControl yields [Grid, UserControl].
            DependencyObject parentVisual = System.Windows.Media.VisualTreeHelper.GetParent(originVisual);
            if (parentVisual != null)
            {
                relativeAncestors.Add(parentVisual);
                if (!(parentVisual is UserControl))
                {
                    FindAncestor(parentVisual, relativeAncestors);
                }
            }
        }

        public static string GetInlinesText(IEnumerable<System.Windows.Documents.Inline> inlines)
        {
            StringBuilder text = new StringBuilder();
            Tryblock.Run(() =>
                {
                    // Only Runs, and Runs directly inside a Hyperlink, contribute text. Other
                    // inlines such as LineBreak or Bold, and spans nested deeper in a hyperlink,
                    // are skipped. If an exception occurs, the text gathered so far is returned.
                    foreach (System.Windows.Documents.Inline inline in inlines)
                    {
                        if (inline is System.Windows.Documents.Run)
                        {
                            text.Append(((System.Windows.Documents.Run)inline).Text);
                        }
                        else if (inline is System.Windows.Documents.Hyperlink)
                        {
                            foreach (var innerInline in (inline as System.Windows.Documents.Hyperlink).Inlines)
                            {
                                if (innerInline is System.Windows.Documents.Run)
                                {
                                    text.Append(((System.Windows.Documents.Run)innerInline).Text);
                                }
                            }
                        }
                    }
                }
                , LogManager.Logger, ex => LogManager.Logger.Debug("GetInlinesText: " + ex.Message));

            return text.ToString();
        }

        /// <summary>
        /// Try to resolve the security issue about static scanning.
        /// Check if the file path is valid.
        /// "..//" and "../" could change the folder path to access some folder not allow to be accessed.
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        internal static void CheckValidationOfFilePath(string filePath)
        {
            // Rejects null or empty input and any ".." followed by a forward or back slash. For
            // example "a\..\b" throws, while "name..txt" passes. Nothing is returned; rejection is
            // signalled only by the exception.
            if (string.IsNullOrEmpty(filePath) || filePath.Contains("..//") || filePath.Contains("../")
                || filePath.Contains("..\\\\") || filePath.Contains("..\\"))
            {
                throw new UnauthorizedAccessException("The file path is invalid!");
            }
        }

        /// <summary>
        /// Auto fit in web browser for tips popup
        /// </summary>
        /// <param name="browser"></param>
        internal static void AutoZoom(this System.Windows.Forms.WebBrowser browser)
        {
            var mainWindow = Application.Current.MainWindow;
            if (mainWindow != null)
            {
                // M11 of the device transform is the horizontal DPI scale, for example 1.25 at 120
                // DPI. At exactly 1 nothing is changed.
                double xfactor = PresentationSource.FromVisual(mainWindow).CompositionTarget.TransformToDevice.M11;
                // The browser must already hold a loaded document; this method has no error
                // handling around DOM access.
                mshtml.IHTMLDocument2 doc = (mshtml.IHTMLDocument2)browser.Document.DomDocument;
                if (xfactor != 1)
                {
                    // With a screen width of 1536 units, the margin is 60*1536/1366*0.9, about
                    // 60.7. A browser width of 1000 at xfactor 1.25 then gives (1000-60.7)/1.25,
                    // about 751 px.
                    double marginLeftAndRight = 60 * SystemParameters.PrimaryScreenWidth / 1366 * 0.9;
                    double width = (browser.Width - marginLeftAndRight) / xfactor;
                    LogManager.Logger.Debug("browser.Width={0},browser.Height={1}, marginLeftAndRight={2}, xfactor={3} ", browser.Width, browser.Height, marginLeftAndRight, xfactor);
                    string javascriptSetBodyWidth = StringUtil.Format("document.body.style.width='{0}px';", (int)width);

                    // Set the width of WebBrowser for reasonable resolutions. 
                    doc.parentWindow.execScript(javascriptSetBodyWidth, "JScript");
                    LogManager.Logger.Debug(string.Format("Set the width of body as {0} px", (int)width));

                    // Set the zoom for high resolutions. 
                    string javascriptSetZoom = StringUtil.Format("document.body.style.zoom= {0};", xfactor.ToString(LocalizationUtil.GetNumberFormatProvider()));
                    doc.parentWindow.execScript(javascriptSetZoom, "JScript");
                }
            }
        }

        internal static void CheckBrowserEmulation()
        {
            Tryblock.Run(() =>
            {
                // Builds the running executable's file name, for example "LearningCenterApp.exe",
                // and passes it to the content-manager utility's emulation check; errors are
                // logged.
                string appName = Process.GetCurrentProcess().ProcessName;
                appName = appName + ".exe";


                AlbedexContentManagerUtility albedexContentManagerUtility = new AlbedexContentManagerUtility();
                albedexContentManagerUtility.CheckBrowserEmulation(appName);
            }, LogManager.Logger, ex => LogManager.Logger.Error(ex));
        }

        /// <summary>
        /// File name used by SelfUpdateDataPath.
        /// </summary>
        private const string selfupdateCacheDateFile = "SelfUpdateContractDate.bat";

        internal static bool IsDebugLogEnabled
        {
            get
            {
                bool isDebugLogEnabled = false;
                try
                {
                    // Any exception while reading the setting is swallowed, so unreadable settings
                    // mean debug logging is off.
                    isDebugLogEnabled = Properties.Settings.Default.IsDebugLogEnabled;
                }
                catch
                {
                }

                return isDebugLogEnabled;
            }
        }

        /// <summary>
        /// Check that the service name is a valid path part
        /// </summary>
        internal static bool SettingManipulationCheck()
        {
            bool result = true;
            try
            {
                // ServiceName is part of UserDataPath, TempPath and SelfUpdateDataPath. This
                // returns false instead of throwing when it contains a parent-directory step or is
                // empty.
                CheckValidationOfFilePath(BasicConstant.ServiceName);
            }
            catch (UnauthorizedAccessException)
            {
                result = false;
            }
            return result;
        }
    }
}
