/*
 * Runs the desktop help application's startup and shutdown: picks and verifies a configuration
 * file, lets only one copy run per Windows user, and prepares the screen before the main window
 * opens. When a second copy starts, it checks that the signed-in user matches and the binary is
 * signed, forwards its command-line arguments through a named pipe, brings the existing window to
 * the front and exits. The first copy shows a splash screen and waits until six local services
 * answer a ping, asking the user every 30 seconds whether to quit. It then checks user and
 * signature, loads cached data, logs in to content update and opens the main window. Later it
 * re-sizes the window on display changes and forwards arguments sent by later copies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.IO;
using LearningCenterApp;
using LearningCenterApp.Constants;
using LearningCenterApp.Controller;
using LearningCenterApp.Enum;
using LearningCenterApp.Utils.Log;
using LearningCenterApp.Utils;
using LearningCenterApp.Utils.SingleInstance;
using LearningCenterApp.ViewModels;
using LearningCenterApp.Utils.Events;
using LearningCenterApp.Repositories.AppTelemetry;
using System.Diagnostics;
using Microsoft.Win32;
using log4net.Config;
using MDLC.Tools.XmlSigning.Verify;
using System.Windows.Interop;
using System.Diagnostics.Contracts;
using Torritix.Client.LearningCenter.UI.Plugins.DeviceInfo.Repositories;
using Torritix.Client.LearningCenter.UI.Plugins.DeviceInfo.Controllers;
using Torritix.Client.LearningCenter.UI.Plugins.AppService;
using LearningCenterApp.Utils.Plugins;
using System.Reflection;
using System.Resources;
using Torritix.Client.LearningCenter.UI.Plugins;
using Torritix.Client.LearningCenter.UI.Repositories;
using Torritix.Client.Framework;
using LearningCenterApp.Repositories.ContentUpdate;
using LearningCenterApp.Utils.NetIntercepter;
using System.Globalization;
using System.Threading;
using System.Diagnostics.CodeAnalysis;
using System.ServiceModel;
using System.Security.Principal;
using System.Configuration;

namespace Torritix.LearningCenter
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Upper limit on the joined length of the arguments a second copy forwards, separators
        /// included.
        /// </summary>
        const int ArgMaxLength = 256;
        /// <summary>
        /// Separator used to join arguments in the second copy and to split them again in the first
        /// copy, so both sides must use the same character.
        /// </summary>
        const char ArgSlipter = '|';
        /// <summary>
        /// The pipe name has the current user name appended, so each Windows user gets a separate
        /// pipe and a separate single-instance check.
        /// </summary>
        private static readonly SingleInstance SingleInstance = new SingleInstance(new Guid(BasicConstant.SingleInstanceName),
                                BasicConstant.SingleInstanceNamedPipeName + System.Environment.UserName);
        /// <summary>
        /// Command-line arguments of the first copy, kept only when exactly two were given; read
        /// later when the main window is built.
        /// </summary>
        private static string[] userargs = null;
        /// <summary>
        /// The splash screen is already showing when this runs, because Main creates it before Run
        /// starts the message loop.
        /// </summary>
        protected override void OnStartup(System.Windows.StartupEventArgs e)
        {
            base.OnStartup(e);
            Initializes();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);
            
            // Logs out of the content update service only if it still answers a ping, so shutdown
            // does not wait on a service that is already gone.
            AlbedexContentUpdateUtility AlbedexContentUpdateClient = new AlbedexContentUpdateUtility();
            if (AlbedexContentUpdateClient.Ping())
            {
                AlbedexContentUpdateClient.Logout(false);
            }

            TorritixUpdateUtil.FinalizeTorritixUpdate();

            // The service-check timer is only set once a service check has started, so it can
            // still be null if the app quits earlier.
            if (checkServiceTimer != null)
            {
                checkServiceTimer.Dispose();
                checkServiceTimer = null;
            }

            // Disposing the single-instance object releases it so a later launch can become the
            // first instance again.
            SingleInstance.Dispose();
		}

        /// <summary>
        /// Each time the app is activated the screen is forced to landscape again and auto-rotation
        /// is turned off.
        /// </summary>
        protected override void OnActivated(System.EventArgs e)
        {
            Tryblock.Run(() =>
            {
                base.OnActivated(e);
                CheckOrientation();
            }, LogManager.Logger, exc => { LogManager.Logger.Error("Rotate system exception : " + exc.Message); });

        }

        protected override void OnDeactivated(System.EventArgs e)
        {
            Tryblock.Run(() =>
            {
                base.OnDeactivated(e);
                // Auto-rotation is turned back on only if it was on when Main started, so a user
                // who had it off keeps it off.
                if (rotateState==NativeMethods.ROTATE_STATE.AR_ENABLED)
                {
                    NativeMethods.SetAutoRotation(true);
                    LogManager.Logger.Debug("Set auto rotate true");
                }
               
            }, LogManager.Logger, ex => { LogManager.Logger.Error("Rotate system exception : " + ex.Message); });
        }

        /// <summary>
        /// Shared by Main, service checks and display-change handling; replaced with a new instance
        /// each time ReinitializeSplashScreen runs.
        /// </summary>
        private static LearningCenterApp.Controls.SplashScreen splashScreen;
        /// <summary>
        /// Auto-rotation state read once at startup and used when the app is deactivated to put
        /// that state back.
        /// </summary>
        private static NativeMethods.ROTATE_STATE rotateState;
        /// <summary>
        /// Time of the last forwarded argument set that was accepted; starts at DateTime.MinValue,
        /// so the first one always passes the interval test.
        /// </summary>
        private static DateTime lastCallerTime;
        /// <summary>
        /// Shows a new splash screen whose data context is the version text, for example
        /// "V.1.2.0.0".
        /// </summary>
        private static void ReinitializeSplashScreen(App app)
        {
            string version = "V." + app.GetAssemblyVersion();
            splashScreen = new LearningCenterApp.Controls.SplashScreen();
            splashScreen.DataContext = version;
            splashScreen.Show();
        }

        /// <summary>
        /// Returns true only when the screen was in portrait and a rotation to landscape was
        /// requested; auto-rotation is turned off in either case.
        /// </summary>
        private static bool CheckOrientation()
        {
            bool isLandscape = false;
            double width = SystemParameters.PrimaryScreenWidth;
            double height = SystemParameters.PrimaryScreenHeight;
            // Portrait is detected purely by width being smaller than height, for example 1080 by
            // 1920.
            if (width < height)
            {
                LearningCenterApp.Utils.RotateUtil.RotateToLandscape();
                LogManager.Logger.Debug("Rotate to Landscape.");
                isLandscape = true;
            }
            // Set auto rotation false
            NativeMethods.SetAutoRotation(false);

            return isLandscape;  
        }

        /// <summary>
        /// Must run before the first CheckOrientation, which turns auto-rotation off; read
        /// afterwards, the state would always show as disabled.
        /// </summary>
        private static void GetAutoRotationState()
        {
            Tryblock.Run(() =>
            {
                // Set to disabled before the native call, so a failed read leaves the app treating
                // auto-rotation as off.
                rotateState = NativeMethods.ROTATE_STATE.AR_DISABLED;
                NativeMethods.GetAutoRotationState(ref rotateState);
                LogManager.Logger.Debug("Get auto rotate " + rotateState.ToString());
            }, LogManager.Logger, ex => { LogManager.Logger.Error("Get Auto Rotation State exception : " + ex.Message); });
        }

        /// <summary>
        /// Custom entry point: the config file has to be chosen before anything reads
        /// configuration, and the single-instance test has to run before any window exists.
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            
            // Runs before the first log call so logging already uses the chosen configuration.
            ChooseConfig();

            LogManager.Logger.Info("Current application versin is {0}", Assembly.GetExecutingAssembly().GetName().Version.ToString());

            //Don't allow existence of multiply instances of application
            if (SingleInstance.IsFirstInstance)
            {
                // Only the first copy listens on the pipe; arguments sent by later copies arrive
                // through SingleInstance_ArgumentsReceived.
                SingleInstance.ArgumentsReceived += SingleInstance_ArgumentsReceived;
                SingleInstance.ListenForArgumentsFromSuccessiveInstances();
                // The first copy keeps its own arguments only when there are exactly two and their
                // combined length is below 255 characters; otherwise the main window gets null.
                if(args.Count()==2 && args[0].Length+args[1].Length < 255 )
                {
                    userargs = args;
                }
            }
            else
            {
                // A second copy started under a different user, or by an unsigned binary, exits
                // without forwarding anything.
                if (!IsSameUserAndSigned())
                {
                    return;
                }

                // Forwarded before the window is raised, so the first copy can act on the
                // arguments while it comes to the front.
                PreprecessThenPassInputParameters(args);

                // The running copy's window is found by its localized title, so this only works
                // when both copies use the same UI language.
                IntPtr hwnd = NativeMethods.FindWindow(null, LearningCenterApp.Properties.Resources.Lbl_MainWindowTitle);
                if (hwnd != IntPtr.Zero)
                {
                    // ShowWindow
                    NativeMethods.ShowWindow(hwnd, NativeMethods.WindowConstant.SW_SHOWNORMAL);

                    // Up the window to foreground
                    NativeMethods.SetForegroundWindow(hwnd);
                }
                
                // Brief pause before this second copy returns from Main and ends.
                Thread.Sleep(10);
                return;
            }

            try
            {
                // Get the UI Culture of Current Culture.
                string languageCode, countryCode;
                // The resource culture is built from the language part only, for example "de" from
                // "de-AT".
                LocalizationUtil.ParseUICultureName(Thread.CurrentThread.CurrentUICulture.Name, out languageCode, out countryCode, true);

                // Set the Culture info of current LC.
                LearningCenterApp.Properties.Resources.Culture = new CultureInfo(languageCode);

                LogManager.Logger.Info("UI Culture is {0}", Thread.CurrentThread.CurrentUICulture.Name);

                // Stops before any window is created when the configuration check reports a change
                // to the settings.
                if (LearningCenterApp.Utils.Utils.SettingManipulationCheck() == false)
                {
                    LogManager.Logger.Warning("The settings in the UI Config file have been manipulated! ALBEDEX is going to quit.");
                    return;
                }

                // The App instance must exist before the splash screen, because WPF windows need
                // the current Application.
                App app = new App();
                
                // Rotation state is read before CheckOrientation changes it, so OnDeactivated can
                // later restore it.
                GetAutoRotationState();
                CheckOrientation();

                ReinitializeSplashScreen(app);

                // Loads App.xaml resources before Run starts the message loop and raises
                // OnStartup.
                app.InitializeComponent();

                app.Run();
            }
            catch (Exception e)
            {
                LogManager.Logger.Error(e);
            }
        }

        /// <summary>
        /// Both checks always run, so both warnings are logged when both fail; the result is true
        /// only if the user names match and the signature flag is set.
        /// </summary>
        private static bool IsSameUserAndSigned()
        {
            string currentLoginUser = WindowsIdentity.GetCurrent().Name;
            bool isTorritixCert = false;
            AlbedexAppServiceUtility appSvc = new AlbedexAppServiceUtility();
            string ALBEDEXLoginUser = appSvc.GetCurrentSignInUser(out isTorritixCert);
            bool result = true;

            // User names are compared without regard to case, and a null or empty name from the
            // service counts as a mismatch.
            if (string.IsNullOrEmpty(ALBEDEXLoginUser) || ALBEDEXLoginUser.ToLower() != currentLoginUser.ToLower())
            {
                LogManager.Logger.Warning("System login user is {0}, current process owner is {1}", ALBEDEXLoginUser, currentLoginUser);
                AppEventLogger.Warning("System login user is " + ALBEDEXLoginUser + ", current process owner is " + currentLoginUser);
                result = false;
            }
            else
            {
                LogManager.Logger.Debug("System login user is {0}", ALBEDEXLoginUser);
                AppEventLogger.Debug("System login user is =" + ALBEDEXLoginUser);
            }

            // The signature flag comes back from the same service call that returned the user
            // name.
            if (!isTorritixCert)
            {
                LogManager.Logger.Warning("This is not Torritix signed binary");
                AppEventLogger.Warning("This is not Torritix signed binary");

                result = false;

            }

            return result;
        }

        /// <summary>
        ///  Check input parameters must no overflow, then could pass into the main window through IPC.
        /// </summary>
        /// <param name="args"></param>
        private static void PreprecessThenPassInputParameters(string[] args)
        {
            // Receives the joined argument text, for example "/c|topic" from the arguments "/c"
            // and "topic".
            string para;

            // Nothing is forwarded when there is at most one argument or when the joined text is
            // longer than the limit.
            if (args.Length > 1 && CheckInputLengthExceedLimitation(args, out para) && !string.IsNullOrEmpty(para))
            {
                SingleInstance.PassArgumentsToFirstInstance(para);
            }
        }

        /// <summary>
        /// Returns true when the trimmed arguments joined with the separator fit within
        /// ArgMaxLength; the joined text is returned through arguments, otherwise it stays empty.
        /// </summary>
        private static bool CheckInputLengthExceedLimitation(string[] args, out string arguments)
        {
            // The builder is only given an initial capacity of ArgMaxLength; the length itself is
            // checked after joining.
            StringBuilder allArgsBuilder = new StringBuilder(ArgMaxLength);
            bool isValidInput = false;
            arguments = string.Empty;
            try
            {
                if (args.Length > 0)
                {
                    // A separator is added after every argument but the last, so " /c " and
                    // "topic" become "/c|topic", 8 characters, which passes.
                    for (int k = 0; k < args.Length; k++)
                    {
                        if (k != (args.Length - 1))
                        {
                            allArgsBuilder.Append(args[k].Trim() + ArgSlipter);
                        }
                        else
                        {
                            allArgsBuilder.Append(args[k].Trim());
                        }
                    }

                    // Exactly 256 characters is still accepted; 257 is not.
                    if (allArgsBuilder.ToString().Length <= ArgMaxLength)
                    {
                        arguments = allArgsBuilder.ToString();
                        isValidInput = true;
                    }
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                // If joining throws this exception, it is logged and the input is treated as
                // invalid.
                LogManager.Logger.Warning("[CheckInputLengthExceedLimitation]: input arguments is too long");
                AppEventLogger.Warning("[CheckInputLengthExceedLimitation]: input arguments is too long");
            }

            return isValidInput;
        }

        /// <summary>
        /// Choose Dev config file or default config file to be the UI LC App config file.
        /// </summary>
        private static void ChooseConfig()
        {
            // Stays false on any failure, including an exception, so the default config is loaded
            // instead.
            bool isDevMode = false;

            try
            {
                // A developer config is looked for in the common application data folder, in a
                // fixed subfolder path.
                string devCfg = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Torritix", "Torritix Help & Support", "DHSUI.exe.config");

                // Use the DHSUI.exe.config in ProgramData as the app config
                if (File.Exists(devCfg) && VerifyFile(devCfg))
                {
                    // Switching APP_CONFIG_FILE has no effect on values already loaded until
                    // ResetConfigMechanism clears the cached configuration state.
                    AppDomain.CurrentDomain.SetData("APP_CONFIG_FILE", devCfg);
                    ResetConfigMechanism();
                    LogManager.Logger.Debug("Dev Config is being applied.");
                    isDevMode = true;
                }
            }
            catch (Exception e)
            {
                LogManager.Logger.Error(e);
            }

            // Falls back when the developer config is missing, does not verify, or checking it
            // threw.
            if (!isDevMode)
            {
                LoadDefaultCfg();
            }
        }

        /// <summary>
        /// Verify config file with signed certificate.
        /// </summary>
        /// <param name="file"></param>
        /// <returns>True if pass the verification, else return false.</returns>
        private static bool VerifyFile(string file)
        {
            // Any exception from signature verification is logged and counted as a failed check.
            try
            {
                return Verifier.VerifyFile(file);
            }
            catch (Exception x)
            {
                LogManager.Logger.Error("Verification Error:{0}", x.Message);
            }
            return false;
        }

        /// <summary>
        /// Loads the default cfg from resources if the cfg file is missing or corrupt
        /// </summary>
        private static void LoadDefaultCfg()
        {
            // Looks for the config next to the running executable; note the ".Config" suffix.
            string curCfg = Process.GetCurrentProcess().MainModule.FileName + ".Config";
            string tmpPath = "";

            // A present, verified config beside the executable is left as the runtime already
            // loaded it; nothing is switched.
            if (File.Exists(curCfg) && VerifyFile(curCfg))
            {
                LogManager.Logger.Info("App Config:{0} is being applied.", curCfg);
            }
            else
            {
                // Makes sure the temporary folder exists and returns the target file path inside
                // it; any existing file there is replaced by File.Create.
                tmpPath = CreatTempConfigFile();
                Tryblock.Run(() =>
                {
                    // The default config is read as a stream from the assembly's compiled
                    // resources using the "en" culture.
                    Stream stream = new ResourceManager("Torritix Help & Support.g", Assembly.GetExecutingAssembly()).GetObject("appdefault.config", new CultureInfo("en")) as Stream;
                    using (FileStream fs = File.Create(tmpPath))
                    {
                        byte[] bytes = new byte[stream.Length];
                        stream.Read(bytes, 0, bytes.Length);
                        fs.Write(bytes, 0, bytes.Length);
                    }

                    // The written copy has to pass the same signature check; if not, the process
                    // exits at once with code -1.
                    if (!File.Exists(tmpPath) || !VerifyFile(tmpPath))
                    {
                        LogManager.Logger.Error("Temporary configuration file verify failed,Application exited with code -1");
                        Environment.Exit(-1);
                    }

                    // Same switch as for the developer config, followed by reloading log4net
                    // settings from the new file.
                    AppDomain.CurrentDomain.SetData("APP_CONFIG_FILE", tmpPath);
                    ResetConfigMechanism();
                    XmlConfigurator.Configure(new FileInfo(tmpPath));
                    LogManager.Logger.Info("Default Config:{0} is being applied.", tmpPath);
                }, LogManager.Logger,
                ex =>
                {
                    LogManager.Logger.Error("Failed to restore the default config:{0}", ex.Message);
                });
            }
        }

        /// <summary>
        /// Returns a fixed file path under the user's temp folder and creates the folder if needed;
        /// it does not create the file.
        /// </summary>
        private static string CreatTempConfigFile()
        {
            string tmpPath = Path.Combine(System.IO.Path.GetTempPath(), "Torritix", "Torritix Help & Support");
            if (!Directory.Exists(tmpPath))
            {
                Directory.CreateDirectory(tmpPath);
            }

            return Path.Combine(tmpPath, "DHSUI.exe.config");
        }

        /// <summary>
        /// Reset mechanism in System.Configuration so that .NET will reload the configuration in the file.
        /// </summary>
        private static void ResetConfigMechanism()
        {
            // Clears private static fields of System.Configuration by reflection so the next
            // ConfigurationManager access reads the file named by APP_CONFIG_FILE.
            BindingFlags staticFlag = BindingFlags.Static | BindingFlags.NonPublic;
            // Setting the init state to 0 and dropping the config system makes
            // ConfigurationManager initialise again on next use.
            typeof(ConfigurationManager).GetField("s_initState", staticFlag).SetValue(null, 0);
            typeof(ConfigurationManager).GetField("s_configSystem", staticFlag).SetValue(null, null);
            // The cached client config paths are cleared as well, otherwise the old file path
            // would still be used. First throws if the type is not found.
            typeof(ConfigurationManager)
                .Assembly.GetTypes()
                .Where(x => x.FullName == "System.Configuration.ClientConfigPaths")
                .First()
                .GetField("s_current", staticFlag)
                .SetValue(null, null);
        }

        /// <summary>
        /// Called when a later copy forwards arguments through the pipe; handled outside the UI
        /// thread, so the window update goes through the dispatcher.
        /// </summary>
        private static void SingleInstance_ArgumentsReceived(object sender, GenericEventArgs<string> e)
        {
            string[] args;
            if (IsParamertersValid(e.Data, out args))
            {
                //Cross threads UI operation
                App.Current.Dispatcher.BeginInvoke((Action)(() => 
                {
                    // Runs only for argument sets that passed IsParamertersValid.
                    NotifyMainWindowInputArgumentsChanged(args);      
                }));
            }
        }

        /// <summary>
        /// Accepts the text only when split on the separator it has at least two parts, the first
        /// is "/content" or "/c" in any case, and the interval check passes.
        /// </summary>
        private static bool IsParamertersValid(string arg,out string[] args)
        {
            bool isValid = false;
            args = null;
            if (!string.IsNullOrEmpty(arg))
            {
                // For example "/C|abc|x" becomes three parts; only the first two are kept if the
                // checks pass.
                args = arg.Split(ArgSlipter);
                if (args.Count() >= 2)
                {
                    LogManager.Logger.Debug("[IsParamertersValid] input para0: {0}, para1: {1}, call time: {2} ", args[0], args[1], DateTime.Now.ToString());
                    if (args[0].ToLower().Equals("/content") || args[0].ToLower().Equals("/c"))
                    {
                        // Runs only after the switch test, so other inputs do not update
                        // lastCallerTime.
                        if (CheckIntervalLessTheLimitation())
                        {
                            // Extra parts are dropped, so the main window always gets exactly two
                            // values.
                            args = new string[] { args[0], args[1] };
                            isValid = true;
                            LogManager.Logger.Debug("[IsParamertersValid] check pass");
                        }
                    }
                }
            }
            return isValid;
        }

  
        /// <summary>
        /// Returns true only when more than one second has passed since this copy launched and
        /// since the last accepted call; only an accepted call updates lastCallerTime.
        /// </summary>
        private static bool CheckIntervalLessTheLimitation()
        {
            DateTime currentTime = DateTime.Now;
            // One second; with an accepted call at 10.0 s, a call at 10.6 s is rejected and one at
            // 11.2 s is accepted.
            TimeSpan deltaSpan = new TimeSpan(0, 0, 0, 1, 0);
            bool isIntervalLongEnough = false;

            // Arguments arriving within the first second after launch are always rejected.
            if ((currentTime - SingleInstance.LaunchTime).CompareTo(deltaSpan) > 0)
            {
                TimeSpan span = currentTime - lastCallerTime;
                if (span.CompareTo(deltaSpan) > 0)
                {
                    isIntervalLongEnough = true;
                    lastCallerTime = currentTime;
                }
            }
            return isIntervalLongEnough;
        }

        /// <summary>
        /// Only a main window of type MainwindowReplacement receives the arguments; during the
        /// splash phase nothing happens.
        /// </summary>
        private static void NotifyMainWindowInputArgumentsChanged(string[] args)
        {
            MainwindowReplacement mainwindow = App.Current.MainWindow as MainwindowReplacement;

            if (mainwindow != null)
            {
                mainwindow.Inputargs = args;
            }
        }

        /// <summary>
        /// Called from OnStartup; being async void, any exception not caught here would not reach
        /// the caller, so everything is wrapped.
        /// </summary>
        private async void Initializes()
        {
            try
            {
                // Handlers are added first so failures during the service wait are logged.
                InterceptUnhandledExceptions();
                SystemEvents.DisplaySettingsChanged += SystemEvents_DisplaySettingsChanged;

                // Returns false when the user chose to quit or the user and signature check
                // failed; in both cases Shutdown has already been called.
                bool isReady = await CheckService();
                if (!isReady)
                {
                    return;
                }
                
                // The main window is created only after all services answered and startup data has
                // been loaded.
                LaunchMainWindow();

                // The splash is closed after the main window is shown, so there is always a
                // visible window.
                splashScreen.Close();

                //Add Application started telemetry.
                TelemetryHelper.AddTelemetry("", "", AppTelemetryEventObjEnum.ApplicationStartedObj);
            }
            catch (Exception ex)
            {
                LogManager.Logger.Error("Application.Initialize:{0}", ex.Message);
            }
        }
        /// <summary>
        /// Time between quit prompts while waiting for the services, in milliseconds.
        /// </summary>
        uint checkServiceTimerDueTime = 30 * 1000; //30 seconds
        /// <summary>
        /// Timer callback on a pool thread; it only sets the flag that the waiting loop reads.
        /// </summary>
        private void CheckStatus(object state)
        {
            checkServiceTimerTimerDue = true;
        }

        /// <summary>
        /// One-shot timer created by CheckService and re-armed when the user chooses to keep
        /// waiting.
        /// </summary>
        Timer checkServiceTimer = null;
        /// <summary>
        /// Set by the timer and cleared by CheckService after the user answers the prompt.
        /// </summary>
        bool checkServiceTimerTimerDue = false;
        /// <summary>
        /// Waits until every local service answers a ping, then checks user and signature, loads
        /// cached and device data, and logs in to content update. Returns false only when the app
        /// is shutting down.
        /// </summary>
        async Task<bool> CheckService()
        {
            int currentRetryCount = 0;
            DateTime dtCheckStart = DateTime.Now;
            DateTime dtCheckNow = DateTime.Now;

            LogManager.Logger.Debug("Check service time {0}", dtCheckStart.ToString());

            // Fires once after 30 seconds; Timeout.Infinite means no repeat until Change is
            // called.
            checkServiceTimer = new Timer(new TimerCallback(CheckStatus), null, this.checkServiceTimerDueTime, Timeout.Infinite);
            // Each ping round runs on a pool thread; the loop continues with a 10 ms pause until
            // all six answer.
            while (!await IsServiceReady())
            {
                System.Threading.Thread.Sleep(10);
                currentRetryCount++;
                DateTime dtCheckLoopNow = DateTime.Now;
                LogManager.Logger.Debug("Check service time: {0} interval：{1}", currentRetryCount, (dtCheckLoopNow - dtCheckNow).ToString());

                dtCheckNow = dtCheckLoopNow;

                // The flag is only checked between ping rounds, so the prompt can appear later
                // than 30 seconds if a round is slow.
                if (checkServiceTimerTimerDue)
                {
                    LogManager.Logger.Debug("Check service time total {0}", (dtCheckLoopNow - dtCheckStart).ToString());
                    // The splash is hidden so it does not cover the quit prompt.
                    NativeMethods.ShowWindow(new WindowInteropHelper(splashScreen).Handle, NativeMethods.WindowConstant.SW_HIDE);

                    // Yes stops the timer and shuts the app down with code -1.
                    if (ShowQuitConfirmMessageBox())
                    {
                        checkServiceTimer.Dispose();
                        Quit();
                        return false;
                    }
                    else
                    {
                        // No shows the splash again, arms the timer for another 30 seconds and
                        // resets the counters for the next wait.
                        NativeMethods.ShowWindow(new WindowInteropHelper(splashScreen).Handle, NativeMethods.WindowConstant.SW_SHOWNORMAL);

                        currentRetryCount = 0;
                        checkServiceTimer.Change(checkServiceTimerDueTime, Timeout.Infinite);
                        dtCheckStart = DateTime.Now;
                        checkServiceTimerTimerDue = false;
                    }
                }
            }

            // Checked again after the services are up, since the user name comes from one of these
            // services.
            if (!IsSameUserAndSigned())
            {
                Quit();
                return false;
            }

            //Load the cached system info. Use the view data.
            CacheDataController.GetInstance().LoadCacheData();

            //Retrieve Device Info once when application launching.
            DeviceInfoController.GetInstance().RetrieveDeviceInfo();

            // Logs in to content update once the services are ready; OnExit logs out again.
            AlbedexContentUpdateUtility AlbedexContentUpdateClient = new AlbedexContentUpdateUtility();
            AlbedexContentUpdateClient.Login(); // login to content update service

            return true;
        }

        /// <summary>
        /// True only when the user clicks Yes on the localized quit question.
        /// </summary>
        private bool ShowQuitConfirmMessageBox()
        {
            return System.Windows.MessageBox.Show(LearningCenterApp.Properties.Resources.Promo_DoYouWantQuit, LearningCenterApp.Properties.Resources.Lbl_MainWindowTitle,
                                    System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question)
                                == System.Windows.MessageBoxResult.Yes;
        }

        /// <summary>
        /// Lanches the main window.
        /// </summary>
        private void LaunchMainWindow()
        {
            // If menus open right-aligned, the system setting is switched to left-aligned through
            // SystemParametersInfo.
            if (SystemParameters.IsMenuDropRightAligned)
            {
                NativeMethods.SystemParametersInfoSet(NativeMethods.SPI_SETMENUDROPALIGNMENT, 0, IntPtr.Zero, 0);
            }

            LearningCenterApp.Utils.Utils.CheckBrowserEmulation();

            // userargs is null unless the first copy started with exactly two short arguments.
            Window mainWindow = new MainwindowReplacement(userargs);

            // Must be set before UpdateStyle, which reads Current.MainWindow and does nothing
            // while it is null.
            Current.MainWindow = mainWindow;
             
            UpdateStyle();
            // Sized before Show so the window first appears at its final size.
            SetMainWindowSize(mainWindow);

            mainWindow.Show();
        }
        /// <summary>
        /// Obtains the display size.
        /// </summary>
        /// <returns></returns>
        private DisplaySize ObtainDisplaySize()
        {
            // Always Large, so UpdateStyle always loads the Large resource dictionary.
            return DisplaySize.Large;
        }

        /// <summary>
        /// Clears the window's merged dictionaries and loads the one for the current size, for
        /// Large the file ".\Style\ResourceDictionaries\LargeRD.xaml".
        /// </summary>
        private void UpdateStyle()
        {
            if (Current.MainWindow != null)
            {
                DisplaySize size = ObtainDisplaySize();

                Current.MainWindow.Resources.MergedDictionaries.Clear();

                Current.MainWindow.Resources.MergedDictionaries.Add(new ResourceDictionary
                {
                    Source = new Uri(string.Format(".\\Style\\ResourceDictionaries\\{0}RD.xaml", size.ToString()), UriKind.Relative)
                });
            }
        }

        /// <summary>
        /// Shuts down with exit code -1, which still runs OnExit.
        /// </summary>
        private void Quit()
        {
            LearningCenterApp.Utils.Log.LogManager.Logger.Debug("After a few attempts LC is failed to connect to the service.");
            Current.Shutdown(-1);
        }

        private void InterceptUnhandledExceptions()
        {
            // Dispatcher exceptions are marked handled so the app keeps running.
            Current.DispatcherUnhandledException += Current_DispatcherUnhandledException;
            //Intercept Domain Exceptions
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            //Intercept Task Exceptions
            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
        }

        /// <summary>
        /// Guards AdjustUI against running twice at the same time; cleared in the finally block.
        /// </summary>
        private bool isAdjustingUI = false;
        /// <summary>
        /// Rebuilds the main window: hides it, shows a message and a new splash, closes it, waits
        /// for the services again and opens a new main window. Returns at once if already running.
        /// </summary>
        private async void AdjustUI()
        {
            if (isAdjustingUI)
            {
                return;
            }

            try
            {
                isAdjustingUI = true;

                Window mainWindow = Current.MainWindow;

                // Nothing is done when there is no main window or when the current main window is
                // the splash screen.
                if (mainWindow != null && mainWindow != splashScreen)
                {
                    mainWindow.Hide();

                    LearningCenterApp.Utils.Log.LogManager.Logger.Debug("System resolution got changed to {0} X {1}", SystemParameters.PrimaryScreenWidth, SystemParameters.PrimaryScreenHeight);

                    MessageBox.Show(LearningCenterApp.Properties.Resources.Promo_DisplaySettingChange , LearningCenterApp.Properties.Resources.Lbl_MainWindowTitle ,MessageBoxButton.OK, MessageBoxImage.Asterisk);

                    ReinitializeSplashScreen(this);

                    // Closed only after the new splash is showing, so the app always has an open
                    // window.
                    mainWindow.Close();

                    // If the service check fails here, the app is already shutting down and no new
                    // window is created.
                    bool isReady = await CheckService();
                    if (!isReady)
                    {
                        return;
                    }

                    LaunchMainWindow();

                    splashScreen.Close();
                }
            }
            catch (Exception e)
            {
                LearningCenterApp.Utils.Log.LogManager.Logger.Error(e);
            }
            finally
            {
                // Cleared even after an exception, so a later call can run again.
                isAdjustingUI = false;
            }

        }

        /// <summary>
        /// Handles screen changes: skips minimized windows, returns early if the screen was rotated
        /// to landscape, otherwise re-sizes and centers the main window and refreshes the page
        /// being shown.
        /// </summary>
        private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            LearningCenterApp.Utils.Log.LogManager.Logger.Debug("System resolution got changed to {0} X {1}", SystemParameters.PrimaryScreenWidth, SystemParameters.PrimaryScreenHeight);

            // During the splash phase there is no main window yet, so display changes are ignored.
            if (Current.MainWindow == null)
            {
                return;
            }

            MainwindowReplacement mainWindow = Current.MainWindow as MainwindowReplacement;

            if (mainWindow != null)
            {
                // A minimized window is left alone.
                if (mainWindow.WindowState == WindowState.Minimized)
                {
                    return;
                }

                // When a portrait screen was turned to landscape, this handler returns without
                // re-sizing.
                if (CheckOrientation())
                {
                    return;
                }

                // Width is 90% of the screen width and height follows from the ratio.
                SetMainWindowSize(mainWindow);

                // Centers the window: on a 1920-wide screen a 1728-wide window gets Left = 96.
                mainWindow.Left = (SystemParameters.PrimaryScreenWidth - mainWindow.Width) / 2;
                mainWindow.Top = (SystemParameters.PrimaryScreenHeight - mainWindow.Height) / 2;

                //Adjust tooltip for windows for resolution changed
                if (Current.Windows.Count > 1)
                {
                    // Tip windows take on the new bounds of the main window; tooltip windows are
                    // closed instead.
                    foreach (Window win in Current.Windows)
                    {
                        if (win is LearningCenterApp.Controls.TipInfoWindow)
                        {
                            win.Left = mainWindow.Left;
                            win.Top = mainWindow.Top;
                            win.Width = mainWindow.Width;
                            win.Height = mainWindow.Height;
                        }
                        else if (win is LearningCenterApp.Controls.TooltipWindow)
                        {
                            // Closing a window during the loop is done over Current.Windows, which
                            // the app keeps up to date.
                            win.Close();
                        }

                    }
                }

                // Re-applies the window's context style and service-code width for the new size.
                mainWindow.InitWindowContextStyle();
                mainWindow.SetServiceCodeInfoWidth();

                var viewModel = mainWindow.DataContext as MainWindowViewModel;
                if (viewModel != null)
                {
                    // The feedback page's browser is disposed and created again, then sent back to
                    // the feedback address.
                    if (viewModel.CurrentContentType == HomePageContentEnum.FeedbackPage)
                    {
                        mainWindow.FeedbackCtrl.DisposeWebbrowser();
                        mainWindow.FeedbackCtrl.InitWebbrowser();
                        viewModel.FeedbackPage.NavigateCmd.Execute(viewModel.FeedbackPage.FeedbackUri);
                    }
                    else if (viewModel.CurrentContentType == HomePageContentEnum.ArticlePage)
                    {
                        // On the article page the article selected in the list is shown again,
                        // found by the list's element name.
                        if (mainWindow.contentManagementControl != null)
                        {
                            var articleTitleList = mainWindow.contentManagementControl.FindName("ArticleTitleList");
                            var articleTitleListBox = articleTitleList as System.Windows.Controls.ListBox;
                            if (articleTitleListBox != null)
                            {
                                // Selected items that are not articles are ignored.
                                var selectedArticle = articleTitleListBox.SelectedItem as Torritix.Tribbles.Plugins.ContentManager.Contracts.Article;

                                if (selectedArticle != null)
                                {
                                    viewModel.ShowFeaturedArticle(selectedArticle.Title);
                                }
                            }
                        }
                    }
                }
                // Forces a new layout pass right away with the new size.
                mainWindow.InvalidateMeasure();
                mainWindow.UpdateLayout();
            }
        }

        /// <summary>
        /// Only logs; this event cannot stop the runtime from ending the process.
        /// </summary>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Exception ex = (Exception)e.ExceptionObject;
            LogManager.Logger.Error("Domain_UnhandledException:{0}", ex.Message);
            LogManager.Logger.Debug("[CurrentDomain_UnhandledException] Exception type: {0}, Message: {1}\r\n Stack: {2}", ex.GetType(), ex.Message, ex.StackTrace);
        }

        private void Current_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            LogManager.Logger.Error("Dspatcher_UnhandledException:{0}", e.Exception.Message);
            LogManager.Logger.Debug("[Dspatcher_UnhandledException] Exception type: {0}, Message: {1}\r\n Stack: {2}", e.Exception.GetType(), e.Exception.Message, e.Exception.StackTrace);
            // Marks the exception handled so WPF does not end the app.
            e.Handled = true;
        }

        /// <summary>
        /// Logs each inner exception and marks the whole exception observed so the runtime does not
        /// escalate it.
        /// </summary>
        private void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            LogManager.Logger.Error("TaskScheduler_UnobservedTaskException:{0}", e.Exception.Message);

            // Returning true for each inner exception means Handle throws nothing again.
            e.Exception.Handle((ex) =>
            {
                LogManager.Logger.Debug("[TaskScheduler_UnobservedTaskException] Exception type: {0}, Message: {1}\r\n Stack: {2}", ex.GetType(), ex.Message, ex.StackTrace);
                return true;
            });

            // Marks the exception observed so it is not raised again.
            e.SetObserved();
        }

        /// <summary>
        /// Runs the pings on a pool thread so the caller can await them without blocking while they
        /// run.
        /// </summary>
        private Task<bool> IsServiceReady()
        {
            // pass stays false unless every ping returns true.
            return Task.Run(() =>
            {
                bool pass = false;
                Tryblock.Run(() =>
                {
                    // && stops at the first service that fails to answer, so later services are
                    // not pinged in that round.
                    pass = new AlbedexBeautyShotUtility().Ping() &&
                           new AlbedexContentManagerUtility().Ping() &&
                           new AlbedexWarrantyUtility().Ping() &&
                           new AlbedexSystemInfoUtility().Ping() &&
                           new AlbedexAppTelemetryUtility().Ping() &&
                           new AlbedexContentUpdateUtility().Ping();
                });
                return pass;
            });
        }

        /// <summary>
        /// Sets width to 90% of the full primary screen width and height from the fixed ratio; a
        /// null window is ignored.
        /// </summary>
        private void SetMainWindowSize(Window mainWindow)
        {
            if (mainWindow == null)
            {
                return;
            }

            //Set Mainwindow's size to 90% of the primary screen's width ,with the ratio attach to 16:9
            double displayPerWidth = 0.9;
            // Width divided by this ratio gives the height: 1920 × 0.9 = 1728 wide gives about
            // 971.5 high.
            double widthToHeightRatio = 1.7786458333333333;

            // FullPrimaryScreenWidth is used for the width while centering in the display-change
            // handler uses PrimaryScreenWidth.
            double width = SystemParameters.FullPrimaryScreenWidth * displayPerWidth;
            double height = width / widthToHeightRatio;

            mainWindow.Width = width;
            mainWindow.Height = height;
        }

        #region Miscellaneous
        /// <summary>
        /// Version of the running assembly in four parts, used for the splash text.
        /// </summary>
        private string GetAssemblyVersion()
        {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }
        #endregion
    }
}
