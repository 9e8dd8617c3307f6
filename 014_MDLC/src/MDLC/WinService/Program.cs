/*
 * Service entry point. Main first forces a registry log verbosity and builds the shared logger,
 * then selects a verified configuration file and publishes the brand paths. With no arguments, it
 * makes sure an event log source exists, checks that Windows setup is complete and only then runs
 * the service. With arguments, it treats the first one as an install or uninstall switch. If setup
 * is not yet complete, it registers a scheduled task and exits instead of waiting, and a later
 * start deletes that task once setup has finished.
 */
using Torritix.Client.Framework.Common;
using Torritix.Client.Module;
using Torritix.Tribbles.Common;
using Torritix.Tribbles.Common.Logging;
using MDLC.Tools.XmlSigning.Verify;
using Microsoft.Win32;
using System;
using System.Collections;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.AccessControl;
using System.ServiceProcess;

namespace MDLC.WinService
{
    static class Program
    {
        /// <summary>
        /// Set in Main right after Initialize; SpecifyConfigurationFile, VerifyFile and
        /// InstallOrUninstall all depend on it being set by then.
        /// </summary>
        private static ILog logger = null;

        private static readonly string appSource = "TorritixHelpSupport-UI";
        private static readonly string appLog = "Application";
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            Initialize();

            logger = ServiceContext.Logger;

            logger.Info(Properties.Resources.ServiceBegin);
            SpecifyConfigurationFile();

            BrandingContext.SetContext();

            if (args.Length == 0)
            {
                ServiceBase[] ServicesToRun;
                // The service object is built before the setup check, so its constructor and its
                // SessionEnding subscription run even on a start that exits early.
                ServicesToRun = new ServiceBase[]
                {
                    new MDLCService()
                };

                createEventSourceForALBEDEX();

                // On false the process ends without calling ServiceBase.Run; starting the service
                // again is left to the task created in OobeCheck.
                if (!OobeCheck()) return;


                ServiceBase.Run(ServicesToRun);
            }
            else
            {
                InstallOrUninstall(args);
            }

        }

        private static void createEventSourceForALBEDEX()
        {
            try
            {
                // A failure here, for example from missing rights, is logged and startup
                // continues.
                if (!EventLog.SourceExists(appSource))
                {
                    EventLog.CreateEventSource(appSource, appLog);
                    ServiceContext.Logger.Info("Created event source {0} , log {1} for application event log", appSource, appLog);
                }

            }
            catch (Exception ex)
            {
                ServiceContext.Logger.Error("[createEventLogSourceForALBEDEX] Exception: " + ex.Message);
            }
        }

        private static bool OobeCheck()
        {
            var oobeChecker = new OobeChecker();
            // The task is keyed by RunTasks.RunDLC and the agent service name; its Exists, Create
            // and Delete calls control whether a later start is scheduled.
            var runTask = new RunWindowsServiceTask(nameof(RunTasks.RunDLC), Properties.Resources.strAgentServiceName);
            if (!oobeChecker.IsOobeCompleted())
            {
                // Created only once, so repeated early exits reuse the existing task.
                if (!runTask.Exists())
                {
                    runTask.Create();
                }
                ServiceContext.Logger.Info("Oobe is not completed, 5 minutes later check it again.");
                return false;
            }
            ServiceContext.Logger.Info("Oobe is completed.");
            // Deleting the task on a completed start stops further scheduled starts.
            if (runTask.Exists())
            {
                runTask.Delete();
            }
            return true;
        }

        private static void InstallOrUninstall(string[] args)
        {
            // Main calls this only with arguments; the guard still protects the args[0] access
            // below.
            if (args.Length == 0)
            {
                return;
            }
            try
            {
                using (var assemblyInstaller = new System.Configuration.Install.AssemblyInstaller())
                {
                    IDictionary savedState = new Hashtable();
                    assemblyInstaller.UseNewContext = true;
                    assemblyInstaller.Path = Assembly.GetCallingAssembly().Location;
                    // Matched case-insensitively: "/I" or "-i" installs, "/U" or "-u" uninstalls,
                    // and any other value returns without touching the installer.
                    switch (args[0].ToLower())
                    {
                        case "/i":
                        case "-i":
                            {
                                assemblyInstaller.Install(savedState);
                                // Commit receives the same savedState that Install filled, which
                                // carries state between the two calls.
                                assemblyInstaller.Commit(savedState);
                                break;
                            }
                        case "/u":
                        case "-u":
                            {
                                assemblyInstaller.Uninstall(savedState);
                                break;
                            }
                        default:
                            return;
                    }
                }
            }
            catch (ArgumentException ex)
            {
                logger.Error(ex.Message);
            }
            catch (System.Configuration.Install.InstallException ex)
            {
                logger.Error(ex.Message);
            }
            catch (NotSupportedException ex)
            {
                logger.Error(ex.Message);
            }
            catch (Exception ex)
            {
                // Every other exception type is logged through the resource message format rather
                // than as the bare message.
                logger.Error(Properties.Resources.InstallOrUninstallFailed_Message, ex.Message);
            }
        }
        private static void Initialize()
        {
            // The same HKLM path receives LogVerbosity and is handed to the Log constructor below.
            string regPath = $"Software\\{BrandingContext.GetBranding()}\\{Properties.Resources.strProductName}";
            try
            {
                // 15 is written on every start; any failure, such as missing rights, is swallowed
                // so that logger setup still goes ahead.
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(regPath))
                {
                    key.SetValue("LogVerbosity", 15);
                }
            }
            catch { }

            var logFile = new LogFile(Properties.Resources.strAgentServiceLogName, Properties.Resources.strProductName, null, null);
            ServiceContext.Logger = new Torritix.Tribbles.Common.Logging.DcfLogger(new Torritix.Client.Framework.Common.Log("MDLC", logFile, regPath));
            // The logger already exists before its folder is made sure to exist below.
            string loggerPath = logFile.RootFolder;
            try
            {
                if (!Directory.Exists(loggerPath))
                {
                    Directory.CreateDirectory(loggerPath);
                }

                // Removes a FullControl Allow entry for Everyone, with the inherit flags, from the
                // log folder; other entries stay.
                FileUtil.RemoveFolderACL(loggerPath, FileSystemRights.FullControl, AccessControlType.Allow);
            }
            catch (ArgumentOutOfRangeException ex)
            {
                ServiceContext.Logger.Error(Properties.Resources.SetFolderACL_Failed_Message, ex.Message);
            }
            catch (ArgumentNullException ex)
            {
                ServiceContext.Logger.Error(Properties.Resources.SetFolderACL_Failed_Message, ex.Message);
            }
            catch (ArgumentException ex)
            {
                ServiceContext.Logger.Error(Properties.Resources.SetFolderACL_Failed_Message, ex.Message);
            }
            catch (UnauthorizedAccessException ex)
            {
                ServiceContext.Logger.Error(Properties.Resources.SetFolderACL_Failed_Message, ex.Message);
            }
            catch (DirectoryNotFoundException ex)
            {
                ServiceContext.Logger.Error(Properties.Resources.SetFolderACL_Failed_Message, ex.Message);
            }
            catch (NotSupportedException ex)
            {
                ServiceContext.Logger.Error(Properties.Resources.SetFolderACL_Failed_Message, ex.Message);
            }
            catch (IOException ex)
            {
                ServiceContext.Logger.Error(Properties.Resources.SetFolderACL_Failed_Message, ex.Message);
            }
            catch (Exception ex)
            {
                ServiceContext.Logger.Error(Properties.Resources.SetFolderACL_Failed_Message, ex.Message);
            }
        }

        private static void SpecifyConfigurationFile()
        {
            try
            {
                // Priority order: a verified file under common application data, then a verified
                // cloud config beside the executable, then the default config.
                var configFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                    BrandingContext.GetBranding(), Properties.Resources.strAgentServiceName, "ALBEDEXSrv.exe.config");
                //load dev
                if (File.Exists(configFile) && VerifyFile(configFile))
                {
                    // ConfigurationManager keeps cached settings, so pointing APP_CONFIG_FILE at a
                    // new file has no effect until ResetConfigMechanism clears that cache.
                    AppDomain.CurrentDomain.SetData("APP_CONFIG_FILE", configFile);

                    logger.Debug("Dev Config is being applied.");

                    ResetConfigMechanism(configFile);

                    return;
                }

                //load applo config
                configFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ALBEDEX.Cloud.Config");
                if (File.Exists(configFile) && VerifyFile(configFile))
                {
                    AppDomain.CurrentDomain.SetData("APP_CONFIG_FILE", configFile);

                    logger.Debug("Applo Config is being applied.");

                    ResetConfigMechanism(configFile);

                    return;
                }
            }
            catch (Exception ex)
            {
                // An exception in either branch falls through to the default config without trying
                // the remaining candidate.
                logger.Debug("ALBEDEX Set config file Failed with exction: {0}", ex.Message);
            }

            LoadDefaultCfg();
        }

        /// <summary>
        /// Restore the default config in case of it is deleted or damaged
        /// </summary>
        private static void LoadDefaultCfg()
        {
            try
            {
                // The default path is the running program's own config file.
                var defaultCfg = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
                // The file is rewritten from the embedded App_Default resource when it is missing
                // or fails verification; APP_CONFIG_FILE is not set here.
                if (!File.Exists(defaultCfg) || !VerifyFile(defaultCfg))
                {
                    File.WriteAllText(defaultCfg, Properties.Resources.App_Default);
                }

                logger.Debug("Default Config:{0} is being applied.", defaultCfg);
            }
            catch (Exception ex)
            {
                logger.Error("Failed to restore the default config:{0}", ex.Message);
            }
        }

        private static bool VerifyFile(string file)
        {
            try
            {
                // Any exception thrown by the verifier counts as a failed check and returns false.
                return Verifier.VerifyFile(file);
            }
            catch (Exception ex)
            {
                logger.Error("Verification Error:{0}", ex.Message);
            }
            return false;
        }

        private static void ResetConfigMechanism(string configFile)
        {
            // Resets private ConfigurationManager fields by reflection so that the next settings
            // read loads the file named by APP_CONFIG_FILE. It sets the init state back to 0,
            // drops the cached config system and drops the cached client config paths. If a field
            // is absent, GetField returns null and the call throws, and the caller's catch then
            // falls back to the default config.
            var bindFlags = BindingFlags.NonPublic | BindingFlags.Static;

            if (Type.GetType("Mono.Runtime") != null)
            {
                // Mono reads the file named by the domain's setup rather than APP_CONFIG_FILE, and
                // caches the loaded config in configSystem.
                var setup = (AppDomainSetup)typeof(AppDomain).GetProperty("SetupInformationNoCopy", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(AppDomain.CurrentDomain);
                setup.ConfigurationFile = configFile;
                var configSystem = typeof(ConfigurationManager).GetField("configSystem", bindFlags);
                configSystem.SetValue(null, Activator.CreateInstance(configSystem.GetValue(null).GetType(), true));
                return;
            }

            typeof(ConfigurationManager)
                .GetField("s_initState", bindFlags)
                .SetValue(null, 0);

            typeof(ConfigurationManager)
                .GetField("s_configSystem", bindFlags)
                .SetValue(null, null);

            typeof(ConfigurationManager).Assembly.GetTypes()
                .Where(x => x.FullName == "System.Configuration.ClientConfigPaths")
                .First()
                .GetField("s_current", bindFlags)
                .SetValue(null, null);
        }
    }
}
