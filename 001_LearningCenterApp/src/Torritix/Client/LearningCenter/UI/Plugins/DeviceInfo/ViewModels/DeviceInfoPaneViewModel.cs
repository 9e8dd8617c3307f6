/*
 * Shows a device's identity, warranty and registration status in a WPF pane, and runs the pane's
 * actions: opening manuals, driver pages, Windows Update and product registration. The constructor
 * takes the shared model from the DeviceInfoController singleton and starts a background thread
 * that may refresh that model from the service, cache it and notify the main window through the
 * dispatcher. Most warranty properties are computed on each read from the model's Warranties list
 * and the current time, so they depend on each other and on when they are read. Registration
 * starts an external registrar, then a timer and the process-exit event both refresh the model
 * under a static lock until the user shows as registered.
 */
using Torritix.Client.LearningCenter.UI.Common;
using Torritix.Client.LearningCenter.UI.Plugins.DeviceInfo.Controllers;
using Torritix.Client.LearningCenter.UI.Plugins.DeviceInfo.Models;
using Torritix.Client.LearningCenter.UI.Plugins.DeviceInfo.Repositories;
using LearningCenterApp;
using LearningCenterApp.Controller;
using LearningCenterApp.Controls;
using LearningCenterApp.Properties;
using LearningCenterApp.Utils;
using LearningCenterApp.Utils.Log;
using LearningCenterApp.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Management.Automation;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Torritix.Client.LearningCenter.UI.Plugins.DeviceInfo.ViewModels
{
    using Framework = Torritix.Client.Framework;
    /// <summary>
    /// View model bound by the device info pane; properties read through to deviceInfoModel, which
    /// the background load or registration polling may replace with a newer instance from the
    /// controller.
    /// </summary>
    public class DeviceInfoPaneViewModel : ViewModelBase
    {
        /// <summary>
        /// Starts as the controller's current model, which may be null or cached; LoadingModels and
        /// UpdateForRegister reassign it after a successful service refresh.
        /// </summary>
        private DeviceInfoModel deviceInfoModel;

        /// <summary>
        /// Static, so the process-exit handler and timer callback of every instance serialise their
        /// calls to UpdateForRegister on this one object.
        /// </summary>
        private static object lockObj = new Object();

        private ICommand windowsUpdateCommand;
        private ICommand openComputerManualsCommand;
        /// <summary>
        /// Reentry flag for DownLoadManuals: false while a guide lookup is in progress, so a second
        /// call made meanwhile returns without doing anything.
        /// </summary>
        private bool openComputerManuals = true;
        /// <summary>
        /// Filled by DownLoadManuals and later opened by OpenComputerManualsCommand; stays empty
        /// until a lookup returns a value.
        /// </summary>
        private string quickStartGuidePath = string.Empty;
        /// <summary>
        /// Polls registration state after the registrar is launched; replaced on each launch and
        /// disposed once registration is seen or the registrar exits.
        /// </summary>
        private Timer registerTimer;
        public DeviceInfoPaneViewModel()
        {
            // Takes whatever model the singleton holds now, so the pane can bind immediately,
            // possibly to cached data, before the background refresh finishes.
            deviceInfoModel = DeviceInfoController.GetInstance().DeviceInfoModel;
            // The callback is set only when none is registered, so a handler set by an earlier
            // pane instance stays in place.
            if (DeviceInfoController.GetInstance().OnWarrantyNotification == null)
            {
                DeviceInfoController.GetInstance().OnWarrantyNotification = WarrantyNotifyUIFromService;
            }
            // Loading runs on its own thread so the service round trip in LoadingModels does not
            // block construction on the UI thread.
            BeginLoading();
        }

        public DeviceInfoModel DeviceInfoModel
        {
            get { return deviceInfoModel; }
        }

        public int ShowScrollbarNum
        {
            // Threshold used by WarrantyExpireStatus: above 12 active warranties the text switches
            // to the short "available" form without the expired count.
            get { return 12; }
        }

        public string ServiceTag
        {
            get { return deviceInfoModel.ServiceTag; }
        }

        public string LOB
        {
            get { return deviceInfoModel.LOB; }
        }

        public string Series
        {
            get { return deviceInfoModel.Series; }
        }

        public string ExpressServiceCode
        {
            get { return deviceInfoModel.ExpressServiceCode; }
        }

        public int ActiveWarrantyCount
        {
            get
            {
                // Counts warranties whose end date is now or later, but only when the list has
                // more than one entry; with zero or one warranty this returns 0. Example: three
                // warranties ending last year, next month and next year give 2.
                int activeWarrantyCount = 0;
                if (deviceInfoModel.Warranties != null && deviceInfoModel.Warranties.Count > 1)
                {
                    for (int i = 0; i < deviceInfoModel.Warranties.Count; i++)
                    {
                        // CompareTo returns 0 for an end date equal to now, so a warranty ending
                        // at this instant still counts as active.
                        if (deviceInfoModel.Warranties[i].EndDate.CompareTo(DateTime.Now) >= 0)
                        {
                            activeWarrantyCount++;
                        }
                    }
                }
                return activeWarrantyCount;
            }
        }

        public int ExpiredWarrantyCount
        {
            get
            {
                // Mirror of ActiveWarrantyCount with the strictly-earlier test, so for lists of
                // two or more the two counts always add up to the list size; for zero or one
                // warranty it is 0.
                int expiredWarrantyCount = 0;
                if (deviceInfoModel.Warranties != null && deviceInfoModel.Warranties.Count > 1)
                {
                    for (int i = 0; i < deviceInfoModel.Warranties.Count; i++)
                    {
                        if (deviceInfoModel.Warranties[i].EndDate.CompareTo(DateTime.Now) < 0)
                        {
                            expiredWarrantyCount++;
                        }
                    }
                }
                return expiredWarrantyCount;
            }
        }

        public Visibility SeeAllWarrantiesVisibility
        {
            get
            {
                // Visible only for two or more warranties with at least one not expired; Count
                // greater than ExpiredWarrantyCount means some end date is now or later. Example:
                // 4 warranties, 4 expired stays collapsed.
                if (deviceInfoModel.Warranties != null && deviceInfoModel.Warranties.Count > 1 && deviceInfoModel.Warranties.Count > ExpiredWarrantyCount)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        public Visibility MoreWarrantyStatus
        {
            get
            {
                // Visible for the multi-warranty layout, regardless of whether any of those
                // warranties are still active.
                if (deviceInfoModel.Warranties != null && deviceInfoModel.Warranties.Count > 1)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        public Visibility OneWarrantyDescriptionVisibility
        {
            get
            {
                // The single-warranty description is shown only while that one warranty has not
                // ended; an expired single warranty leaves it collapsed.
                if (deviceInfoModel.Warranties != null && deviceInfoModel.Warranties.Count == 1 && deviceInfoModel.Warranties[0].EndDate.CompareTo(DateTime.Now) >= 0)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        public Visibility WarrantyStatusNotAvailable
        {
            get
            {
                // Visible both when the list is absent and when it is present but empty.
                if (deviceInfoModel.Warranties == null || deviceInfoModel.Warranties.Count == 0)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        public string OneWarrantyDescription
        {
            get
            {
                // Returns the first entry's description whenever any warranty exists, even with
                // several; the view pairs it with OneWarrantyDescriptionVisibility.
                if (deviceInfoModel.Warranties != null && deviceInfoModel.Warranties.Count > 0)
                {
                    return deviceInfoModel.Warranties[0].ServiceLevelDescription;
                }
                return string.Empty;
            }
        }

        public Visibility IsUserRegistered
        {
            get
            {
                // IsUserRegistered and IsUserNotRegistered are exact complements, so exactly one
                // of the two bound elements is visible.
                if (deviceInfoModel.IsUserRegistered)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        public Visibility IsUserNotRegistered
        {
            get
            {
                if (!deviceInfoModel.IsUserRegistered)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        public string WarrantyExpireStatus
        {
            get
            {
                // More than one warranties
                if (deviceInfoModel.Warranties != null && deviceInfoModel.Warranties.Count > 1)
                {
                    // Branches are checked in order. Example: 5 active and 2 expired give "(5)
                    // <active label>  {2} <expired label>"; 5 active and 0 expired drop the braces
                    // part; 15 active gives "(15) <available label>" whatever the expired count; 0
                    // active with some expired gives the already-expired label.
                    if (ActiveWarrantyCount > 0 && ActiveWarrantyCount <= ShowScrollbarNum && ExpiredWarrantyCount > 0)
                    {
                        return "(" + ActiveWarrantyCount.ToString() + ") " + Resources.Lbl_ActiveWarranty + "  {" + ExpiredWarrantyCount.ToString() + "} " + Resources.Lbl_ExpiredWarranty;
                    }
                    if (ActiveWarrantyCount > 0 && ActiveWarrantyCount <= ShowScrollbarNum && ExpiredWarrantyCount == 0)
                    {
                        return "(" + ActiveWarrantyCount.ToString() + ") " + Resources.Lbl_ActiveWarranty;
                    }
                    if (ActiveWarrantyCount > ShowScrollbarNum)
                    {
                        return "(" + ActiveWarrantyCount.ToString() + ") " + Resources.Lbl_Avialable;
                    }
                    if (ActiveWarrantyCount == 0 && ExpiredWarrantyCount > 0)
                    {
                        return Resources.Lbl_WarrantyAleadyExpires;
                    }
                    // Reached when active is 0 and expired is 0, which a list of two or more
                    // cannot produce since the two counts sum to its size.
                    return string.Empty;
                }
                // Single warranty
                else if (deviceInfoModel.Warranties != null && deviceInfoModel.Warranties.Count == 1)
                {
                    // End date is used as stored, with no ToLocalTime here, unlike GetWarrantItem
                    // which converts each date before display.
                    DateTime endTime = deviceInfoModel.Warranties[0].EndDate;
                    TimeSpan leftDays = endTime - DateTime.Now;

                    // Warranty avaibale more than 30 days.
                    if (leftDays > TimeSpan.FromDays(30))
                    {
                        // Invariant culture fixes the month abbreviation and pattern, so the date
                        // reads like "Mar 05, 2030" under any UI language while the label text is
                        // localised.
                        return Resources.Lbl_WarrantyStatusValidthrough + " " + endTime.ToString("MMM dd, yyyy", DateTimeFormatInfo.InvariantInfo);
                    }
                    // Warranty expire whthin 30 days
                    else if (leftDays > TimeSpan.FromDays(0))
                    {
                        // TimeSpan.Days truncates, so one is added to count a partial day as a
                        // full day. Example: 9 days 4 hours left gives Days 9 and shows 10.
                        return Resources.Lbl_WarrantyLessThan30Days + " " + (leftDays.Days + 1) + " " + Resources.Lbl_Days;
                    }
                    else
                    {
                        // Covers an end date at or before now, since leftDays is then zero or
                        // negative.
                        return Resources.Lbl_WarrantyAleadyExpires;
                    }
                }
                // No warranty.
                else
                {
                    // Reached both for a null list and for an empty one.
                    return Resources.Lbl_WarrantyNotAvailable;
                }
            }
        }

        public Brush WarrantyExpireStatusForeground
        {
            get
            {
                // Styling keys off an exact string match with the expired label, so it applies to
                // both the single-warranty and all-expired multi-warranty cases, which return that
                // same label.
                if (WarrantyExpireStatus.Equals(Resources.Lbl_WarrantyAleadyExpires))
                {
                    return Brushes.Red;
                }
                // A new grey brush is built on each read; every other status text, including the
                // "less than 30 days" one, uses this colour.
                return new SolidColorBrush(Color.FromArgb(255, 170, 170, 170));
            }
        }

        public FontWeight WarrantyExpireStatusFontWeight
        {
            get
            {
                // Same string test as the foreground, so red and bold always appear together.
                if (WarrantyExpireStatus.Equals(Resources.Lbl_WarrantyAleadyExpires))
                {
                    return FontWeights.Bold;
                }
                return FontWeights.Normal;
            }
        }

        public string ComputerName
        {
            get { return deviceInfoModel.ComputerName; }
        }

        public Uri BeautyShotImage
        {
            get
            {
                // A non-empty path from the model is used as is; RelativeOrAbsolute lets it be
                // either a plain file path or an absolute URI.
                string filePath = deviceInfoModel.BeautyShotImagePath;
                // Access default computer image
                if (string.IsNullOrEmpty(filePath))
                {
                    // Pack URI pointing at an image embedded in the application resources, used
                    // when the model has no picture path.
                    filePath = "pack://application:,,,/DeviceInfo/Assets/Computer.png";
                }
                return new Uri(filePath, UriKind.RelativeOrAbsolute);
            }
        }

        public ICommand WindowsUpdateCommand
        {
            get
            {
                // Created once and cached, unlike most commands below, which build a new
                // RelayCommand on every read.
                if (this.windowsUpdateCommand == null)
                {
                    // Starts the Control Panel with the named applet as argument; the process is
                    // not tracked afterwards.
                    this.windowsUpdateCommand = new RelayCommand(p => Process.Start("control", "wuaucpl.cpl"));
                }
                return this.windowsUpdateCommand;
            }
        }

        public ICommand OpenComputerManualsCommand
        {
            get
            {
                if (openComputerManualsCommand == null)
                {
                    openComputerManualsCommand = new RelayCommand(p => 
                    {
                        // Opens whatever path DownLoadManuals stored last; if none has been stored
                        // yet, the start attempt fails and the exception handler logs it.
                        Framework.Tryblock.Run(
                                               action: () =>
                                               {
                                                   var proc = new System.Diagnostics.Process();
                                                   // Only a file name is given, so the file is opened
                                                   // with its associated program rather than run as a
                                                   // process directly.
                                                   ProcessStartInfo procStartInfo = new ProcessStartInfo(quickStartGuidePath);
                                                   proc.StartInfo = procStartInfo;
                                                   proc.Start();
                                               },
                                               logger: LogManager.Logger,
                                               exceptionHandler: (ex) =>
                                               {
                                                   LogManager.Logger.Error("QuickStartGuideCommand open file error: " + ex.Message);
                                               },
                                               @finally: () =>
                                               {
                                                   // Passed as the @finally step, so the telemetry
                                                   // entry naming the guide file is recorded whether or
                                                   // not the open attempt succeeded.
                                                   TelemetryHelper.AddTelemetry("User Manual : " + Path.GetFileName(quickStartGuidePath), string.Empty);
                                               }
                                              );
                    });
                }
                return openComputerManualsCommand;
            }
        }

        public ICommand ServiceTagInfoCommand
        {
            get
            {
                // The command parameter must be the clicked Button; its top-left corner is
                // converted to screen coordinates to place the tooltip beside it.
                return new RelayCommand<Button>(p =>
                {
                    Point buttonPoint = p.PointToScreen(new Point(0, 0));
                    string title = Resources.Lbl_ServiceTagPromptTitle;
                    string promptString = Resources.Lbl_ServiceTagPromptContent;
                    HelpMessage.ShowToolTip(title, promptString, buttonPoint);
                    TelemetryHelper.AddTelemetry(Resources.ServiceTagEvent, string.Empty);
                });
            }
        }

        public ICommand ServiceCodeInfoCommand
        {
            get
            {
                // Same tooltip pattern as ServiceTagInfoCommand, with the express service code
                // texts and telemetry event.
                return new RelayCommand<Button>(p =>
                {
                    Point buttonPoint = p.PointToScreen(new Point(0, 0));
                    string title = Resources.Lbl_ExpressSeviceCodePromptTitle;
                    string promptString = Resources.Lbl_ExpressSeviceCodePromptContent;
                    HelpMessage.ShowToolTip(title, promptString, buttonPoint);
                    TelemetryHelper.AddTelemetry(Resources.ExpressServiceCodeEvent, string.Empty);
                });
            }
        }

        public ICommand RegisterInfoCommand
        {
            get
            {
                // Uses the popup variant, anchored to the triggering element itself rather than to
                // a screen point.
                return new RelayCommand<FrameworkElement>(feTrigger =>
                {
                    string title = Resources.Lbl_RegisterPromptTitle;
                    string promptString = Resources.Lbl_RegisterPromptContent;
                    HelpMessage.ShowPopupTooltip(title, promptString, feTrigger);
                    TelemetryHelper.AddTelemetry(Resources.RegisterLearnMoreEvent, string.Empty);
                });
            }
        }

        public ICommand RegisterCommand
        {
            get
            {
                // Tries, in order: a registration app package found through PowerShell, opened via
                // its URI protocol; otherwise an installed registrar executable; otherwise the
                // registration web page.
                return new RelayCommand(p =>
                {
                    // An empty result collection means no package by that name is installed, which
                    // selects the executable search below.
                    var PowershellCommand = PowerShell.Create();
                    PowershellCommand.AddScript("Get-AppxPackage TorritixInc.TorritixProductRegistration");
                    PowershellCommand.Invoke();
                    var results = PowershellCommand.Invoke();
                    PowershellCommand.Dispose();
                    if (results.Count == 0)
                    {
                        string prodRegPath, torritixProductRegistrationPath, productRegistrationPath;
                        // Three known install locations are checked newest-first: the two Program
                        // Files paths before the one under Program Files (x86). Example: if only
                        // the x86 registrar exists, registerPath becomes that path.
                        prodRegPath = Environment.GetFolderPath(System.Environment.SpecialFolder.ProgramFilesX86) + @"\Torritix Product Registration\prodreg.exe";
                        torritixProductRegistrationPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + @"\Torritix\Torritix Product Registration\ProductRegistration.exe";
                        productRegistrationPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + @"\Torritix\Product Registration\ProductRegistration.exe";
                        string registerPath = string.Empty;
                        if (File.Exists(productRegistrationPath))
                        {
                            registerPath = productRegistrationPath;
                        }
                        else if (File.Exists(torritixProductRegistrationPath))
                        {
                            registerPath = torritixProductRegistrationPath;
                        }
                        else if (File.Exists(prodRegPath))
                        {
                            registerPath = prodRegPath;
                        }

                        // When no registrar file exists, execution falls past this block to the
                        // web page at the end of the command.
                        if (!string.IsNullOrEmpty(registerPath))
                        {
                            Framework.Tryblock.Run(
                                                    action: () =>
                                                    {
                                                        // UseShellExecute must be false for CreateNoWindow
                                                        // to take effect; the registrar is started directly
                                                        // with no console window.
                                                        Process registerProcess = new Process()
                                                        {
                                                            StartInfo =
                                                            {
                                                                UseShellExecute = false,
                                                                FileName = registerPath,
                                                                CreateNoWindow = true
                                                            }
                                                        };
                                                        // EnableRaisingEvents must be true for Exited to
                                                        // fire; the handler refreshes registration state
                                                        // once the registrar closes.
                                                        registerProcess.Exited += new EventHandler(RegisterProcess_Exited);
                                                        registerProcess.EnableRaisingEvents = true;
                                                        registerProcess.Start();

                                                        // Disposing the previous timer keeps only one poller
                                                        // per view model when the user launches registration
                                                        // again.
                                                        registerTimer?.Dispose();
                                                        // First poll after 10 seconds, then every 5 seconds,
                                                        // until OnRegisterTimer sees the user registered or
                                                        // the exit handler disposes it.
                                                        registerTimer = new Timer(new TimerCallback(OnRegisterTimer), null, 10000, 5000);

                                                        TelemetryHelper.AddTelemetry(Resources.RegisterEvent + " - " + registerPath, string.Empty);
                                                    },
                                                    logger: LogManager.Logger,
                                                    exceptionHandler: (ex) =>
                                                    {
                                                        LogManager.Logger.Error("There's error when launching kickstart:{0}", ex.Message);
                                                        LogManager.Logger.Debug("Stack Trace: " + ex.StackTrace);
                                                    },
                                                    @finally: null
                            );

                            // Returns even when the launch failed inside the try block, so the web
                            // page is not opened as a fallback for a failed start.
                            return;
                        }
                    }
                    else
                    {
                        LogManager.Logger.Info("Start Printing Output from PS:");
                        // Each PowerShell result object is logged as text for diagnosis before the
                        // package is opened.
                        foreach (var psobject in results)
                        {
                            LogManager.Logger.Info(psobject.ToString());
                        }
                        LogManager.Logger.Info("End Output Printing.");

                        string UrlPath = "dellreg:///";

                        // Starting a URI through Process.Start lets the shell hand it to whatever
                        // app registered that protocol.
                        Process.Start(UrlPath);
                        TelemetryHelper.AddTelemetry(Resources.RegisterEvent + " - " + UrlPath, string.Empty);
                        return;
                    }
                    
                    // Web fallback, reached only when the package query is empty and no registrar
                    // file was found.
                    string registerUrl = "https://www.vendor.example/register";
                    LearningCenterApp.Utils.Utils.OpenUrlByWebBrowser(registerUrl);
                    TelemetryHelper.AddTelemetry(Resources.RegisterEvent + " - " + registerUrl, string.Empty);
                });
            }
        }

        public ICommand DriversAndDownloadsCommand
        {
            get
            {
                return new RelayCommand(p =>
                {
                    // Offline users get the offline message instead of a browser launch, and no
                    // telemetry is recorded.
                    if (LearningCenterApp.Utils.Utils.IsConnectedToInternet())
                    {
                        string downLoadUrl = "http://www.vendor.example/support/home/{0}/{1}/04/product-support/servicetag/{2}/drivers ";
                        string countryCode, languageCode;
                        // The current UI culture name is split into language and country codes,
                        // which feed the page address.
                        LocalizationUtil.ParseUICultureName(Thread.CurrentThread.CurrentUICulture.Name, out languageCode, out countryCode, true);

                        // Construct DriversAndDownloads URL.
                        string webAddress = downLoadUrl.Format(countryCode, languageCode, ServiceTag);

                        // Telemetry is added before the browser opens, so it is recorded even when
                        // opening fails.
                        TelemetryHelper.AddTelemetry(@"My Drivers and Downloads URL " + webAddress, string.Empty);

                        Framework.Tryblock.Run(
                                              action: () =>
                                              {
                                                  LearningCenterApp.Utils.Utils.OpenUrlByWebBrowser(webAddress);
                                              },
                                              logger: LogManager.Logger,
                                              exceptionHandler: (ex) =>
                                              {
                                                  LogManager.Logger.Error("DriversAndDownloadsCommand error:" + ex.Message);
                                              },
                                              @finally: null
                                              );
                    }
                    else
                    {
                        OfflineMessage.Show();
                    }
                });
            }
        }

        public ICommand NotificationsCenterCommand
        {
            get
            {
                return new RelayCommand(p =>
                {
                });
            }
        }

        public ICommand OnManualsLinkCommand
        {
            get
            {
                return new RelayCommand(p =>
                {
                    // The whole body runs inside the try block, so a failure in culture parsing or
                    // formatting is logged rather than thrown to the UI.
                    Framework.Tryblock.Run(
                                          action: () =>
                                          {
                                              string downLoadUrl = "http://www.vendor.example/support/home/{0}/{1}/19/product-support/servicetag/{2}/manuals";
                                              string languageCode, countryCode;
                                              LocalizationUtil.ParseUICultureName(Thread.CurrentThread.CurrentUICulture.Name, out languageCode, out countryCode, true);
                                              // Placeholders are filled country first, then
                                              // language, then the service tag, matching the slots
                                              // in the address template.
                                              downLoadUrl = downLoadUrl.Format(countryCode, languageCode, ServiceTag);
                                              if (LearningCenterApp.Utils.Utils.CheckNetworkStatus())
                                              {
                                                  LearningCenterApp.Utils.Utils.OpenUrlByWebBrowser(downLoadUrl);
                                              }
                                              // Recorded even when the network check fails and no
                                              // browser was opened.
                                              TelemetryHelper.AddTelemetry(Resources.ViewAllManualsEvent + " " + downLoadUrl, Resources.ViewAllManualsEvent);
                                          },
                                          logger: LogManager.Logger,
                                          exceptionHandler: (ex) =>
                                          {
                                              LogManager.Logger.Error("Error: {0}", ex.Message);
                                              LogManager.Logger.Debug("StackTrace: {0}", ex.StackTrace);
                                          },
                                          @finally: null
                                          );
                });
            }
        }

        /// <summary>
        /// Builds a fresh collection of description and local-time end date pairs, one per model
        /// warranty, in list order.
        /// </summary>
        public ObservableCollection<WarrantyItemsInfo> GetWarrantItem()
        {
            ObservableCollection<WarrantyItemsInfo> warranties = new ObservableCollection<WarrantyItemsInfo>();

            Framework.Tryblock.Run(
                                  action: () =>
                                  {
                                      // Unlike the properties above, Warranties is not
                                      // null-checked here; an exception in the action goes to the
                                      // handler, which logs it at debug level, and the collection
                                      // built so far is returned.
                                      if (deviceInfoModel.Warranties.Count > 0)
                                      {
                                          for (int i = 0; i < deviceInfoModel.Warranties.Count; i++)
                                          {
                                              WarrantyItemsInfo warrantyItemInfo = new WarrantyItemsInfo();
                                              DateTime warrantyU;
                                              warrantyU = deviceInfoModel.Warranties[i].EndDate;
                                              // End dates are converted to local time for display;
                                              // the Kind of the stored value decides how
                                              // ToLocalTime shifts it.
                                              warrantyU = warrantyU.ToLocalTime();
                                              warrantyItemInfo.WarrantyDescription = deviceInfoModel.Warranties[i].ServiceLevelDescription;
                                              warrantyItemInfo.EndDate = warrantyU;
                                              warranties.Add(warrantyItemInfo);
                                          }
                                      }
                                  },
                                  logger: LogManager.Logger,
                                  exceptionHandler: (ex) =>
                                  {
                                      LogManager.Logger.Debug("GetWarrantItem exception: " + ex.Message);
                                  },
                                  @finally: null
                                  );

            return warranties;
        }

        /// <summary>
        /// Raised on a thread-pool thread when the registrar exits; it does one final refresh and
        /// stops polling, under the same lock as the timer callback so the two never refresh at the
        /// same time.
        /// </summary>
        private void RegisterProcess_Exited(object sender, EventArgs e)
        {
            lock (lockObj)
            {
                UpdateForRegister();
                registerTimer.Dispose();
            }
        }

        /// <summary>
        /// Timer callback on a thread-pool thread; it refreshes registration state and stops the
        /// timer only once the refreshed model reports the user registered.
        /// </summary>
        private void OnRegisterTimer(object stateInfo)
        {
            LogManager.Logger.Debug("OnRegisterTimer, The current thread id is " + Thread.CurrentThread.ManagedThreadId);
            lock (lockObj)
            {
                UpdateForRegister();
                if (deviceInfoModel.IsUserRegistered)
                {
                    registerTimer.Dispose();
                }
            }
        }

        public async Task DownLoadManuals()
        {
            // Guards against overlapping lookups; the flag is cleared for the duration of the
            // await and set back on every exit path that passes this check.
            if (openComputerManuals)
            {
                openComputerManuals = false;
                AlbedexContentManagerUtility albedexCM = new AlbedexContentManagerUtility();
                try
                {
                    // The utility creates its service connection on first use, so a new instance
                    // here connects on each manuals request.
                    quickStartGuidePath = await albedexCM.GetQuickStartGuidePath();
                }
                catch (Exception ex)
                {
                    LogManager.Logger.Error("DownLoadManuals call service error: " + ex.Message);
                    // Restores the flag before returning so a later call can try again after a
                    // service failure.
                    openComputerManuals = true;
                    return;
                }
               
                LogManager.Logger.Debug("User manul path {0}".Format(quickStartGuidePath));

                // Outcomes are tested in order: empty result, the sentinel string marking a
                // network failure, a path that does not exist on disk, and finally a valid file.
                if (string.IsNullOrEmpty(quickStartGuidePath))
                {
                    HelpMessage.Show(Resources.Err_FailedGetValueFromService);
                }
                else if (quickStartGuidePath == "net error")
                {
                    OfflineMessage.Show();
                }
                else if (!File.Exists(quickStartGuidePath))
                {
                    HelpMessage.Show(Resources.Err_FileNotExists);
                }
                else if (Application.Current.Dispatcher != null && Application.Current.MainWindow != null)
                {
                    // Shortcut view models belong to the UI, so the update is marshalled to the
                    // dispatcher and the call waits for it.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        MainwindowReplacement window = Application.Current.MainWindow as MainwindowReplacement;
                        if (window == null)
                        {
                            return;
                        }
                        MainWindowViewModel mainWindowViewModel = window.DataContext as MainWindowViewModel;
                        if ((mainWindowViewModel != null) && (mainWindowViewModel.PanelShortcuts != null))
                        {
                            foreach (PanelShortcutViewModel panelShortcutViewModel in (mainWindowViewModel.PanelShortcuts))
                            {
                                // Matches the shortcut by its localised display text and enables
                                // its button once a guide file is known to exist.
                                if (panelShortcutViewModel.ShortcutText == Resources.Lbl_Manual)
                                {
                                    panelShortcutViewModel.NavItemContents.NavItemButtonIsEnabled = true;
                                }
                            }
                        }
                    });
                    LogManager.Logger.Debug("[DownLoadManuals] : OnWarrantyUINotification");
                }
                // Reached after every non-exception outcome, including the error messages above,
                // so the next request is accepted.
                openComputerManuals = true;
            }
        }

        private void BeginLoading()
        {
            // A dedicated foreground thread; it is not marked as background, so it keeps running
            // while the service call is in progress.
            Thread beginLoadings = new Thread(LoadingModels);
            beginLoadings.Start();
        }

        private void LoadingModels()
        {
            try
            {
                // Refreshes from the service when there is no model yet or the current one came
                // from the cache; a live model is only re-cached.
                if (deviceInfoModel == null || DeviceInfoController.GetInstance().IsDeviceInfoFromCache)
                {
                    if (DeviceInfoController.GetInstance().RetrieveDeviceInfoFromService())
                    {
                        deviceInfoModel = DeviceInfoController.GetInstance().DeviceInfoModel;
                        if (deviceInfoModel != null && Application.Current != null)
                        {
                            // Called with null arguments to push the freshly loaded warranty data
                            // to the main window through the dispatcher.
                            WarrantyNotifyUIFromService(null, null);
                        }
                        else
                        {
                            // Exits without caching when the refreshed model is null or no
                            // Application exists.
                            return;
                        }
                    }
                }

                // When the service refresh reports failure, the existing model, possibly cached,
                // is written back to the cache unchanged.
                if (deviceInfoModel != null)
                {
                    LearningCenterApp.Controller.CacheDataController.GetInstance().CacheData.DeviceInfoModel = deviceInfoModel;
                    LearningCenterApp.Controller.CacheDataController.GetInstance().SaveCacheData();
                }
            }
            catch (ThreadAbortException e)
            {
                // Only thread aborts are caught; any other exception thrown on this thread is not
                // handled here.
                LogManager.Logger.Error("[LoadingModels] ThreadAbortException: " + e.Message);
            }
        }

        /// <summary>
        /// Runs synchronously on the UI thread and forwards to the main window view model's
        /// warranty handler; it returns quietly when the main window or its data context is not of
        /// the expected type.
        /// </summary>
        private void WarrantyNotifyUIFromService(object sender, EventArgs e)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                MainwindowReplacement window = Application.Current.MainWindow as MainwindowReplacement;
                if (window == null)
                {
                    return;
                }
                MainWindowViewModel mainWindowViewModel = window.DataContext as MainWindowViewModel;
                if (mainWindowViewModel == null)
                {
                    return;
                }
                if (mainWindowViewModel.OnWarrantyUINotification != null)
                {
                    mainWindowViewModel.OnWarrantyUINotification(null, EventArgs.Empty);
                }
            });
        }

        /// <summary>
        /// If the computer is already registered, we should close the tool tip.
        /// </summary>
        private void UpdateForRegister()
        {
            // Offline checks do nothing, so polling keeps the timer alive until the network
            // returns or the registrar exits.
            if (!LearningCenterApp.Utils.Utils.IsConnectedToInternet())
            {
                return;
            }

            try
            {
                if (DeviceInfoController.GetInstance().RetrieveDeviceInfoFromService())
                {
                    deviceInfoModel = DeviceInfoController.GetInstance().DeviceInfoModel;
                    // Registers the notify callback only if none exists, the same rule as the
                    // constructor.
                    if (DeviceInfoController.GetInstance().OnWarrantyNotification == null)
                    {
                        DeviceInfoController.GetInstance().OnWarrantyNotification = WarrantyNotifyUIFromService;
                    }
                    if (deviceInfoModel != null)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            // Closes just the first open tooltip window oriented to the right,
                            // then stops searching; other tooltips stay open.
                            foreach (Window window in Application.Current.Windows)
                            {
                                if (window is TooltipWindow)
                                {
                                    TooltipWindow ttwin = window as TooltipWindow;
                                    if (ttwin != null && ttwin.Position == TooltipOrientation.Right)
                                    {
                                        window.Close();
                                        break;
                                    }
                                }
                            }
                        });
                    }
                }
                // Runs whether or not the refresh succeeded, so the cache always holds the view
                // model's current model after each poll.
                if (deviceInfoModel != null)
                {
                    LearningCenterApp.Controller.CacheDataController.GetInstance().CacheData.DeviceInfoModel = deviceInfoModel;
                    LearningCenterApp.Controller.CacheDataController.GetInstance().SaveCacheData();
                }
            }
            catch (ThreadAbortException e)
            {
                LogManager.Logger.Error("[UpdateForRegister] ThreadAbortException: " + e.Message);
            }
        }
    }
}
