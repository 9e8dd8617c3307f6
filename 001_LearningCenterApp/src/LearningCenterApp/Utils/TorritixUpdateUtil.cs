/*
 * Tracks and drives an external update service through a SoldeVios client. It records whether the
 * service's executable exists and whether its version is new enough for the API. It also records
 * whether the service is connected, its application state and whether auto-check is on.
 * InitializeTorritixUpdate connects only when the version passes, and retries until it succeeds.
 * Most queries go through IsDUReady, which re-requests the state while it is unsettled and
 * reconnects on a faulted or disposed channel. All state is held in static fields shared by every
 * caller.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using LearningCenterApp.Utils.Log;
using Torritix.Client.Framework;

using ExternalSoldeVios;



namespace LearningCenterApp.Utils
{
    public static class TorritixUpdateUtil
    {
        /// <summary>
        /// Created lazily by InitializeTorritixUpdateThread and null until then; callers check it
        /// for null before IsDUReady.
        /// </summary>
        private static SoldeVios soldeVio;

        // Inital true, if Torritix update is running in the system
        static bool torritixUpdateServiceConnected = false;

        /// <summary>
        /// Cached auto-check status; EnableAutoCheck skips its work when this is already Success.
        /// </summary>
        static Status torritixUpdateEnalbed = Status.NotSupported;

        static bool updateToDateStatus = false;

        // DU Application Status
        static AppState duAppStatus = AppState.ServiceUnavaialabe;

        static string torritixUpdateDownloadUri = string.Empty;

        /// <summary>
        /// Minimum service version for which the API is used, compared part by part as a Version.
        /// </summary>
        const string SupportedVersion = "1.9.20.0";


        /// <summary>
        /// Only ever turns true; once the executable is found, it is not looked for again.
        /// </summary>
        static bool torritixUpdateInstalled = false;
        static byte[] keys = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        static readonly string IV = "0hSL6YX9zssNTak4";
        static bool installedVersionSupportAPI = false;
        /// <summary>
        /// Last auto-check status read by CheckTorritixUpdateEnabled. It lets that method log only
        /// changes, and it is returned unchanged when no query can be made.
        /// </summary>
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
                // Stores and logs only on a change, so repeated polls of the same state add no log
                // lines.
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
            // Only a true result is cached; while false, each read checks the file again.
            get { if (!torritixUpdateInstalled) torritixUpdateInstalled = CheckTorritixUpdateInstalled(); return torritixUpdateInstalled; }
        }

        // Check if Torritix Update Enabled
        internal static Status TorritixUpdateEnalbed
        {
            // Queries the service on every read rather than returning the cached value.
            get { torritixUpdateEnalbed = CheckTorritixUpdateEnabled(); return torritixUpdateEnalbed; }
        }

        // Check if DU Application Is Update To Date
        internal static bool UpdateToDateStatus
        {
            get
            {
                // When the service is not ready, the last known value is returned, which is false
                // before any query.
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
            // Downloads the config only while no URL is known; a failed download leaves it empty,
            // so the next read tries again.
            get { if (string.IsNullOrEmpty(torritixUpdateDownloadUri)) GetDownloadUri(); return torritixUpdateDownloadUri; }
        }

        internal static void InitializeTorritixUpdate()
        {
            // CheckTorritixUpdateInstalledVersion reads the torritixUpdateInstalled field, so
            // TorritixUpdateInstalled must be read first. Otherwise the check returns false and no
            // connection is made.
            installedVersionSupportAPI = CheckTorritixUpdateInstalledVersion();
            if (InstalledVersionSupportAPI)
            {
                LogManager.Logger.Debug(StringUtil.Format("Installed Torritix Update Version is {0}", installedVersionSupportAPI));
                // Blocks the calling thread until the service connects, since the loop retries
                // each second with no limit.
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
                // When auto-check is already known to be on, nothing is done and false is
                // returned.
                if (torritixUpdateEnalbed != Status.Success)
                {
                    if (soldeVio != null && IsDUReady())
                    {
                        LogManager.Logger.Info("Enabling DU Autocheck");
                        checkstatus = soldeVio.EnableAutoCheck();
                        if (checkstatus.Status == Status.Success)
                            result = true;

                        // The status is cached even when it is not Success, so a later call tries
                        // again.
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
            // A client exists only if InitializeTorritixUpdate got past the version check.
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

            // The assignment in the condition keeps torritixUpdateServiceConnected equal to the
            // latest attempt's result; the loop ends only when Initialize returns true.
            while (!(torritixUpdateServiceConnected = soldeVio.Initialize("00000000-0000-0000-0000-000000000000")))
            {
                LogManager.Logger.Debug("DU not intialized. Retry after 1 seconds");
                Thread.Sleep(1000);
            }

            LogManager.Logger.Info("DU initialized");
            // Seeds the state, so IsDUReady can skip the status request once the service has
            // settled.
            DuAppStatus = soldeVio.RequestApplicationStatus().AppState;
        }

        public static bool IsDUReady()
        {
            try
            {
                // Only these three states count as not ready; for any other state the cached value
                // is trusted and no call is made.
                if (DuAppStatus == AppState.Initializing || DuAppStatus == AppState.ServiceUnavaialabe || DuAppStatus == AppState.Unknown)
                {
                    ApplicationStatus status = soldeVio.RequestApplicationStatus();
                    LogManager.Logger.Debug("App Status from IsDUReady: {0}", status.AppState);
                    LogManager.Logger.Debug("Exception from IsDUReady: {0}", status.Exception);
                    DuAppStatus = status.AppState;
                    // A disposed or faulted channel triggers a reconnect, and
                    // InitializeTorritixUpdate blocks until the service answers again.
                    if ((DuAppStatus == AppState.ServiceUnavaialabe && status.Exception != null && status.Exception.Contains("ObjectDisposedException")) ||
                        status.Exception.Contains("CommunicationObjectFaultedException"))
                    {
                        LogManager.Logger.Info("Issue With the DU connectivity.");
                        torritixUpdateServiceConnected = false;
                        InitializeTorritixUpdate();
                    }
                    // Even after a reconnect this call reports not ready; the next call sees the
                    // refreshed state.
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                // Any exception here is reported as not ready.
                LogManager.Logger.Debug("Exception: {0}", e.Message);
                return false;
            }
        }

        // Get Torritix Update installed path
        private static string GetTorritixUpdateInstalledPath()
        {
            // Fixed location under the 32-bit Program Files folder; whether this executable exists
            // is the only install test.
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
                // An executable with no file version counts as unsupported.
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
            // Text that TryParse rejects counts as unsupported; "1.10" passes, since minor 10
            // beats 9.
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
                        // Logs only when the status differs from the last one seen.
                        if (status != checkstatus.Status)
                        {
                            LogManager.Logger.Info(StringUtil.Format("[CheckTorritixUpdateEnabled]: Get Auto Check Torritix Update Enalbe is {0}",
                                checkstatus.Status));
                        }
                        if (checkstatus.Exception != null)
                        {
                            // A faulted or disposed channel triggers a reconnect, which blocks
                            // until the service answers.
                            if (checkstatus.Exception.Contains("CommunicationObjectFaultedException") || checkstatus.Exception.Contains("ObjectDisposedException"))
                            {
                                LogManager.Logger.Info("Issue With the DU connectivity");
                                torritixUpdateServiceConnected = false;
                                InitializeTorritixUpdate();
                            }
                        }

                        // Stored before returning, so the next call can compare with it.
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
            // When the query is skipped or fails, this is the previous status, which starts as
            // NotSupported.
            return status;
        }

        private static void GetDownloadUri()
        {
            // The setting holds the config address encrypted and Base64-encoded; it is decrypted
            // before use.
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
                // Split on whitespace: the first token is the offered service version, the second,
                // if any, the download URL. For a response of a version and an http address, a
                // supported version makes the address the URL.
                string[] strArray = response.Split();
                if (!CheckDUSupportedVersion(strArray[0]))
                {
                    // When the offered version is below the minimum, the DUMinimumVersion setting
                    // becomes the download address instead.
                    torritixUpdateDownloadUri = Properties.Settings.Default.DUMinimumVersion;
                    return;
                }

                // A missing or non-http second token leaves the URL empty, so the next read of
                // TorritixUpdateDownloadUrl downloads again.
                if (strArray.Length > 1 && !string.IsNullOrEmpty(strArray[1]) && strArray[1].StartsWith("http"))
                {
                    torritixUpdateDownloadUri = strArray[1];
                }
            }
        }

        // Decrypt AES cryption
        public static string DecryptAES(string text, String password)
        {
            // The IV's UTF-8 bytes must come to 16 to match the 128-bit block, or setting IV
            // throws.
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
                // The password's UTF-8 bytes are fitted into a 16-byte AES-128 key. A 20-byte
                // password keeps its first 16 bytes; a 5-byte one is followed by 11 zero bytes.
                byte[] newKeys = new byte[16];
                int len = keyBytes.Length;
                if (len > newKeys.Length)
                    len = newKeys.Length;
                Array.Copy(keyBytes, newKeys, len);
                rijndaelManaged.Key = newKeys;

                byte[] ivBytes = Encoding.UTF8.GetBytes(iv);
                rijndaelManaged.IV = ivBytes;

                // TransformFinalBlock also removes the PKCS7 padding and throws when the padding
                // is not valid, as it is with a wrong key.
                byte[] returnBytes = rijndaelManaged.CreateDecryptor().TransformFinalBlock(cipherBytes, 0, cipherBytes.Length);

                // text is replaced only once decryption has finished.
                text = Encoding.UTF8.GetString(returnBytes);
                return;
            });
            return text;
        }
    }
}
