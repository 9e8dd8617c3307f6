/*
 * Backs the main window: the constructor gathers system details into the model, builds three
 * left-panel shortcuts, loads the home-page content categories and the featured-article carousel,
 * and starts a background status check when DU is installed. Home navigation goes through
 * CurrentContentType. The feedback and article page view models can set it too, through the shared
 * setPages delegate. The left panel goes through CurrentPanelItem, which the shortcut commands
 * set. Article lookups search the current-culture categories first and fall back to the English
 * list by rewriting the content path to the UI culture's folder. Update status is polled on a
 * timer thread, and its change notifications are posted to the dispatcher.
 */
namespace LearningCenterApp.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using Controller;
    using Torritix.Client.Framework;
    using Torritix.Client.LearningCenter.UI.Common;
    using Torritix.Client.LearningCenter.UI.Plugins.DeviceInfo.Repositories;
    using Torritix.Client.LearningCenter.UI.Plugins.DeviceInfo.ViewModels;
    using Torritix.Client.LearningCenter.UI.Repositories;
    using Torritix.Tribbles.Plugins.ContentManager.Contracts;
    using Torritix.Tribbles.Plugins.Warranty.Contracts;
    using Torritix.Tribbles.Plugins.Warranty.Utility;
    using ExternalSoldeVios;
    using global::LearningCenterApp.Models;
    using global::LearningCenterApp.Properties;
    using global::LearningCenterApp.Utils;
    using Utils = global::LearningCenterApp.Utils;
    using global::LearningCenterApp.Utils.Log;

    /// <summary>
    /// View model of the main window
    /// </summary>
    public class MainWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Find Accessories action category
        /// </summary>
        private const string FindAccessories = "Find Accessories";

        /// <summary>
        /// Carousel view model instance.
        /// </summary>
        private CarouselViewModel carouselCurrentArticles;

        /// <summary>
        /// Sets the type of home page content.
        /// </summary>
        private Action<HomePageContentEnum> setPages;

        /// <summary>
        /// Sets the feedback page
        /// </summary>
        private FeedbackViewModel feedbackPage;

        /// <summary>
        /// Sets the left nav panel item.
        /// </summary>
        private LeftNavItemContentViewModel defaultNavPanelItem;

        /// <summary>
        /// Sets the type of current content
        /// </summary>
        private HomePageContentEnum currentContentType;

        /// <summary>
        /// Sets the article page view model
        /// </summary>
        private ContentManagementViewModel articlePageViewModel;

        /// <summary>
        /// Sets the current left nav panel item.
        /// </summary>
        private LeftNavItemContentViewModel currentPanelItem;

        /// <summary>
        /// Sets the output of torritix update check
        /// </summary>
        private bool updateToDateStatus;

        /// <summary>
        /// Sets the torritix update prompt message content
        /// </summary>
        private string torritixUpdatePromptInformationContent;

        /// <summary>
        /// Sets the torritix update prompt button content
        /// </summary>
        private string torritixUpdatePromptButtonContent;

        /// <summary>
        /// Sets the timer
        /// </summary>
        private Timer updateTimer;

        /// <summary>
        /// Sets the fixed category
        /// </summary>
        private FixedCategoryViewModel fixedCategory = new FixedCategoryViewModel();

        /// <summary>
        /// The current device info vm instance.
        /// </summary>
        private DeviceInfoPaneViewModel deviceInfoVm = new DeviceInfoPaneViewModel();

        /// <summary>
        /// Sets the panelShortcuts
        /// </summary>
        private ObservableCollection<PanelShortcutViewModel> panelShortcuts = new ObservableCollection<PanelShortcutViewModel>();

        /// <summary>
        /// Sets the dynamic categories
        /// </summary>
        private ObservableCollection<CategoryViewModel> dynamicCategories = new ObservableCollection<CategoryViewModel>();

        /// <summary>
        /// Sets the eng categories
        /// </summary>
        private ObservableCollection<CategoryViewModel> CategoriesEng = new ObservableCollection<CategoryViewModel>();

        /// <summary>
        /// Guards the update of the warranty panel
        /// </summary>
        private object warrantyUpdateLock = new object();

        /// <summary>
        /// Sets the visibility of the update to date status
        /// </summary>
        private System.Windows.Visibility updateToDateStatusVisibility = System.Windows.Visibility.Collapsed;

        /// <summary>
        /// Sets the visibility of torritix update prompt
        /// </summary>
        private System.Windows.Visibility torritixUpdatePromptGridVisibility = System.Windows.Visibility.Collapsed;

        /// <summary>
        /// Initializes a new instance of the <see cref="MainWindowViewModel" /> class.
        /// </summary>
        public MainWindowViewModel()
        {
            // The whole setup runs as one delegate. Any exception thrown by a step ends the rest
            // of the delegate, and the last argument logs it as an error.
            Tryblock.Run(
                delegate
                {
                    // The model is created and filled first because InitShortcutList reads
                    // Model.Lob, and the feedback page receives this same model.
                    this.Model = new MainWindowModel();
                    AlbedexSystemInfoUtility systemInfoHelper = new AlbedexSystemInfoUtility();
                    this.Model.OSInformation = systemInfoHelper.GetOSInformation();
                    this.Model.BiosInformation = systemInfoHelper.GetBiosInformation();
                    var systemInfo = systemInfoHelper.GetSystemInformation();
                    // Language and region come from one system-information call and are copied
                    // into separate model fields.
                    this.Model.OSLanguage = systemInfo.MUILanguage;
                    this.Model.Region = systemInfo.Region;
                    this.Model.Lob = systemInfoHelper.GetLOB();

                    // The delegate only assigns CurrentContentType, so any holder of it can switch
                    // the home-page content and raise the change notification. It must exist
                    // before ArticlePageViewModel is first read, because that getter copies it.
                    this.setPages =
                        delegate(HomePageContentEnum c)
                        {
                            this.CurrentContentType = c;
                        };
                    // InitShortcutList reads ArticlePageViewModel, which creates the article page
                    // lazily and copies setPages, so this call has to follow the setPages
                    // assignment.
                    this.InitShortcutList();

                    // Fills the current-culture and English category lists that the carousel
                    // command and every article lookup below search.
                    this.InitCategories();
                    this.carouselCurrentArticles = new CarouselViewModel();
                    // The carousel timer is only started, and the image command only wired, when
                    // at least one candidate article exists. With zero candidates the carousel
                    // gets neither.
                    if (this.carouselCurrentArticles.CandidateArticles.Count > 0)
                    {
                        // The candidate count is passed so the carousel can set its navigation
                        // button visibility from it.
                        this.carouselCurrentArticles.SetButtonsVisibility(this.carouselCurrentArticles.CandidateArticles.Count);
                        this.CarouselCurrentArticles.CarouselTimer.Start();
                        LogManager.Logger.Debug("The timer for Carousel is started at {0}", DateTime.Now.ToLongTimeString());
                        this.CarouselCurrentArticles.PressImageCmd = new RelayCommand(
                            delegate(object p)
                            {
                                this.ArticlePageViewModel.SentTelemetryEvent = true;
                                // The candidate at the current carousel index is used twice. Its
                                // RefArticle is treated as an article title: it is turned into a
                                // content path for telemetry, then passed to ShowFeaturedArticle,
                                // which searches by title.
                                TelemetryHelper.AddTelemetry(this.GetArticlePathByTitle(this.CarouselCurrentArticles.CandidateArticles[this.CarouselCurrentArticles.CarouselIndex].RefArticle), Resources.CarouselUserName);
                                this.ShowFeaturedArticle(this.CarouselCurrentArticles.CandidateArticles[this.CarouselCurrentArticles.CarouselIndex].RefArticle);
                            });
                    }

                    // The feedback page shares this instance's device info view model and model.
                    // It gets setPages so it can change the home content itself.
                    this.feedbackPage = new FeedbackViewModel(this.deviceInfoVm, this.Model);
                    this.feedbackPage.UpdateHomePageContentAction = this.setPages;
                    // This handler is raised from the background task that the warranty shortcut
                    // starts once its registration lookup is done.
                    this.OnWarrantyUINotification = new EventHandler(this.WarrantyNotifyUI);

                    // Not installed: the prompt offers "Install". Installed: check its status every 5 s.
                    if (this.IsDUInstalled())
                    {
                        // A one-shot timer: due in 5000 ms with an infinite period, so it fires
                        // once, and CheckForTorritixUpdate re-arms it at its end. Checks therefore
                        // never overlap, and each starts 5 s after the previous one finished. The
                        // callback runs on a thread-pool thread, not the UI thread.
                        this.updateTimer = new Timer(p => Tryblock.Run(this.CheckForTorritixUpdate, LogManager.Logger), null, 5 * 1000, Timeout.Infinite);
                    }
                },
                LogManager.Logger,
                (ex) => { LogManager.Logger.Error(ex); });
        }

        /// <summary>
        /// Gets the data model for the pane.
        /// </summary>
        /// <value>
        /// The data model.
        /// </value>
        public MainWindowModel Model { get; set; }

        /// <summary>
        /// Gets the feedback page
        /// </summary>
        public FeedbackViewModel FeedbackPage
        {
            get
            {
                return this.feedbackPage;
            }
        }

        /// <summary>
        /// Gets the carouselCurrentArticles.
        /// </summary>
        public CarouselViewModel CarouselCurrentArticles
        {
            get
            {
                return this.carouselCurrentArticles;
            }
        }

        /// <summary>
        /// Gets the fixed category
        /// </summary>
        public FixedCategoryViewModel FixedCategory
        {
            get
            {
                return this.fixedCategory;
            }
        }

        /// <summary>
        /// Gets the device info instance.
        /// </summary>
        public DeviceInfoPaneViewModel DeviceInfoVM
        {
            get
            {
                return this.deviceInfoVm;
            }
        }

        /// <summary>
        /// Gets or sets the OnWarrantyUINotification
        /// </summary>
        public EventHandler OnWarrantyUINotification { get; set; }

        /// <summary>
        /// Gets the panelShortcuts of left nav
        /// </summary>
        public IEnumerable<PanelShortcutViewModel> PanelShortcuts
        {
            get
            {
                return this.panelShortcuts;
            }
        }

        /// <summary>
        /// Gets or sets the left nav current panel
        /// </summary>
        public LeftNavItemContentViewModel DefaultNavPanelItem
        {
            get
            {
                return this.defaultNavPanelItem;
            }

            set
            {
                this.defaultNavPanelItem = value;
            }
        }

        /// <summary>
        /// Gets the dynamicCategories of home page
        /// </summary>
        public IEnumerable<CategoryViewModel> DynamicCategories
        {
            get
            {
                return this.dynamicCategories;
            }
        }

        /// <summary>
        /// Gets or sets the type of current content
        /// </summary>
        public HomePageContentEnum CurrentContentType
        {
            get
            {
                return this.currentContentType;
            }

            set
            {
                // Assigning the value already held raises no PropertyChanged, so bindings are
                // notified only on a real change of content type.
                if (this.currentContentType != value)
                {
                    this.currentContentType = value;
                    this.OnPropertyChanged("CurrentContentType");
                }
            }
        }

        /// <summary>
        /// Gets the article page view model
        /// </summary>
        public ContentManagementViewModel ArticlePageViewModel
        {
            get
            {
                // Created on first read rather than in the constructor. The first reader is
                // InitShortcutList, so setPages is already assigned when it is copied here.
                if (this.articlePageViewModel == null)
                {
                    this.articlePageViewModel = new ContentManagementViewModel();
                    this.articlePageViewModel.UpdateHomePageContentAction = this.setPages;
                }

                return this.articlePageViewModel;
            }
        }

        /// <summary>
        /// Gets or sets the ShowSearchBoxCmd
        /// </summary>
        public ICommand ShowSearchBoxCmd { get; set; }

        /// <summary>
        /// Gets or sets the MinimizeWindowCmd.
        /// </summary>
        public ICommand MinimizeWindowCmd { get; set; }

        /// <summary>
        /// Gets or sets the ActivateMainWindowCmd.
        /// </summary>
        public ICommand ActivateMainWindowCmd { get; set; }

        /// <summary>
        /// Gets or sets the current left nav panel item.
        /// </summary>
        public LeftNavItemContentViewModel CurrentPanelItem
        {
            get
            {
                return this.currentPanelItem;
            }

            set
            {
                // Same equality guard as CurrentContentType: reassigning the current panel item
                // raises nothing.
                if (this.currentPanelItem != value)
                {
                    this.currentPanelItem = value;
                    this.OnPropertyChanged("CurrentPanelItem");
                }
            }
        }

        /// <summary>
        /// Gets the FeedbackCommand.
        /// </summary>
        public ICommand FeedbackCommand
        {
            get
            {
                // Each read of this property builds a new command. The command does nothing unless
                // the network check passes.
                return new RelayCommand(
                    delegate(object p)
                    {
                        if (Utils.Utils.CheckNetworkStatus())
                        {
                            this.CurrentContentType = HomePageContentEnum.FeedbackPage;
                            // The flag is set before NavigateCmd runs with the feedback URI as its
                            // parameter.
                            this.FeedbackPage.TriggerNavigate = true;
                            this.FeedbackPage.NavigateCmd.Execute(this.FeedbackPage.FeedbackUri);
                            string urlStr = this.feedbackPage.FeedbackUri.ToString();
                            // Telemetry keeps at most 200 characters of the URL. A 250-character
                            // URL is logged as its first 200 characters plus "...". A
                            // 150-character URL is logged whole, with no suffix.
                            TelemetryHelper.AddTelemetry("Send us feedback URL " + urlStr.Substring(0, Math.Min(200, urlStr.Length)) + (urlStr.Length > 200 ? "..." : string.Empty));
                        }
                    });
            }
        }

        /// <summary>
        /// Gets the Service Tag Info Command.
        /// </summary>
        public ICommand ServiceTagInfoCommand
        {
            get
            {
                // The command parameter is the element the popup tooltip is anchored to. The title
                // and text come from resources, and each click adds one telemetry event.
                return new RelayCommand<FrameworkElement>(
                    delegate(FrameworkElement element)
                    {
                        string tooltipTitle = Resources.Lbl_ServiceTagPromptTitle;
                        string tooltipText = Resources.Lbl_ServiceTagPromptContent;
                        Utils.HelpMessage.ShowPopupTooltip(tooltipTitle, tooltipText, element);
                        TelemetryHelper.AddTelemetry(Resources.ServiceTagEvent);
                    });
            }
        }

        /// <summary>
        /// Gets the Express Code Info Command.
        /// </summary>
        public ICommand ServiceCodeInfoCommand
        {
            get
            {
                // Same pattern as ServiceTagInfoCommand, using the express service code resource
                // strings and telemetry event.
                return new RelayCommand<FrameworkElement>(
                    delegate(FrameworkElement element)
                    {
                        string tooltipTitle = Resources.Lbl_ExpressSeviceCodePromptTitle;
                        string tooltipText = Resources.Lbl_ExpressSeviceCodePromptContent;
                        Utils.HelpMessage.ShowPopupTooltip(tooltipTitle, tooltipText, element);
                        TelemetryHelper.AddTelemetry(Resources.ExpressServiceCodeEvent);
                    });
            }
        }

        /// <summary>
        /// Gets or sets the MaximizingCmd.
        /// </summary>
        public ICommand MaximizingCmd { get; set; }

        /// <summary>
        /// Gets the UpdateToDateStatus of torritix update
        /// </summary>
        public bool UpdateToDateStatus
        {
            get
            {
                return this.updateToDateStatus;
            }
        }

        /// <summary>
        /// Gets the Visibility of update to date status
        /// </summary>
        public System.Windows.Visibility UpdateToDateStatusVisibility
        {
            // Read-only. Only TorritixUpdateUIUpdateAction changes the backing field, and
            // TorritixUpdateNotifyUI raises its change notification.
            get { return this.updateToDateStatusVisibility; }
        }

        /// <summary>
        /// Gets or sets the Visibility of torritix update prompt
        /// </summary>
        public System.Windows.Visibility TorritixUpdatePromptGridVisibility
        {
            get
            {
                return this.torritixUpdatePromptGridVisibility;
            }

            // The setter stores the value without raising PropertyChanged. The UI picks the change
            // up only when someone raises the notification, as TorritixUpdateNotifyUI does.
            set
            {
                this.torritixUpdatePromptGridVisibility = value;
            }
        }

        /// <summary>
        /// Gets or sets the content prompt for Torritix Update.
        /// </summary>
        public string TorritixUpdatePromptInformationContent
        {
            get
            {
                return this.torritixUpdatePromptInformationContent;
            }

            // Like the visibility setter, this raises no notification.
            set
            {
                this.torritixUpdatePromptInformationContent = value;
            }
        }

        /// <summary>
        /// Gets or sets the button content for Torritix Update.
        /// </summary>
        public string TorritixUpdatePromptButtonContent
        {
            get
            {
                 { return this.torritixUpdatePromptButtonContent; }
            }

            set
            {
                this.torritixUpdatePromptButtonContent = value;
            }
        }

        /// <summary>
        /// Gets the button action for Torritix Update Prompt button
        /// </summary>
        public ICommand TorritixUpdatePromptButtonAction
        {
            get
            {
                // The action is chosen by comparing the current button text with resource strings.
                // The text set by IsDUInstalled or TorritixUpdateUIUpdateAction therefore decides
                // what a click does, and any other text makes the click do nothing.
                return new RelayCommand(
                           delegate(object p)
                           {
                               if (this.TorritixUpdatePromptButtonContent.Equals(Resources.Btn_Install))
                               {
                                   Tryblock.Run(
                                   () =>
                                   {
                                       // The download URL is read first. The browser is started
                                       // through Process.Start only when the network check passes,
                                       // so with no network the click has no visible effect.
                                       string torritixUpdateDownloadURL = TorritixUpdateUtil.TorritixUpdateDownloadUrl;
                                       if (Utils.Utils.CheckNetworkStatus())
                                       {
                                           Process.Start(torritixUpdateDownloadURL);
                                       }
                                   });
                               }
                               else if (this.TorritixUpdatePromptButtonContent.Equals(Resources.Btn_Enable))
                               {
                                   // EnableAutoCheck returns a success flag. On false the prompt
                                   // stays visible; on true it is collapsed and the binding
                                   // notified.
                                   if (!TorritixUpdateUtil.EnableAutoCheck())
                                   {
                                       this.torritixUpdatePromptGridVisibility = System.Windows.Visibility.Visible;
                                   }
                                   else
                                   {
                                       this.torritixUpdatePromptGridVisibility = System.Windows.Visibility.Collapsed;
                                       this.OnPropertyChanged("TorritixUpdatePromptGridVisibility");
                                   }
                               }
                           });
            }
        }

        /// <summary>
        /// Gets the action for close button action in torritix update prompt
        /// </summary>
        public ICommand TorritixUpdatePromptGridClose
        {
            get
            {
                return new RelayCommand(
                           delegate(object p)
                           {
                               // Closing only collapses the prompt. A later timer tick can make it
                               // visible again, for example when the status reads Disabled.
                               this.torritixUpdatePromptGridVisibility = System.Windows.Visibility.Collapsed;
                               this.OnPropertyChanged("TorritixUpdatePromptGridVisibility");
                           });
            }
        }

        /// <summary>
        /// Check for Torritix Update, and Get the status for updatee
        /// </summary>
        private void CheckForTorritixUpdate()
        {
            LogManager.Logger.Debug("Timer Elapsed...");
            LogManager.Logger.Debug("CheckForTorritixUpdate - TorritixUpdateServiceConnected status: {0}", TorritixUpdateUtil.TorritixUpdateServiceConnected);
            // The service connection is initialized on the first timer tick, and again on any
            // later tick that finds it disconnected.
            if (!TorritixUpdateUtil.TorritixUpdateServiceConnected)
            {
                LogManager.Logger.Info("CheckForTorritixUpdate - DU not initialized.");
                TorritixUpdateUtil.InitializeTorritixUpdate();
            }
            else
            {
                LogManager.Logger.Debug("CheckForTorritixUpdate - DU already intialized");
            }

            LogManager.Logger.Debug("CheckForTorritixUpdate - Checking DU status");
            // Status is read only when the installed version supports the API. Otherwise this tick
            // just logs, and the prompt keeps its current state.
            if (TorritixUpdateUtil.InstalledVersionSupportAPI)
            {
                this.CheckDUStatus();
            }
            else
            {
                LogManager.Logger.Info("Installed DU version is not supported.");
            }

            LogManager.Logger.Debug("CheckForTorritixUpdate - DU functionalties complete.");
            // Re-arms the one-shot timer for a single run 5 s from now, which is what makes the
            // check repeat. If a step above throws, this line is not reached.
            this.updateTimer.Change(5 * 1000, Timeout.Infinite);
        }

        /// <summary>
        /// Check the status of updatee
        /// </summary>
        private void CheckDUStatus()
        {
            // Delegates to TorritixUpdateUIUpdateAction, which reads the status and posts the
            // notifications to the UI thread.
            this.TorritixUpdateUIUpdateAction();
        }

        /// <summary>
        /// Show the featured article
        /// </summary>
        /// <param name="articleTitle">Article path</param>
        public void ShowFeaturedArticle(string articleTitle)
        {
            // Titles are compared after ToUpper, so the match ignores letter case. The first
            // category holding such an article wins.
            CategoryViewModel category = this.dynamicCategories.FirstOrDefault(cat => cat.DataModel.Articles.FirstOrDefault(art => art.Title.ToUpper() == articleTitle.ToUpper()) != null);
            if (category != null)
            {
                // The article is looked up again in the chosen category so that its stored title,
                // not the caller's spelling, is passed on.
                Article article = category.DataModel.Articles.FirstOrDefault(art => art.Title.ToUpper() == articleTitle.ToUpper());
                if (article != null)
                {
                    // Returning here skips the English fallback, which runs only when no
                    // current-culture category holds the title.
                    this.ShowFeaturedArticle(category.CategoryModel.Title, article.Title);
                    return;
                }
            }
            else
            {
                // The fallback searches the English categories, which InitCategories fills only
                // when the UI culture is not "en". For an English UI this list is empty, and
                // nothing is shown.
                category = this.CategoriesEng.FirstOrDefault(cat => cat.DataModel.Articles.FirstOrDefault(art => art.Title.ToUpper() == articleTitle.ToUpper()) != null);
                if (category != null)
                {
                    Article article = category.DataModel.Articles.FirstOrDefault(art => art.Title.ToUpper() == articleTitle.ToUpper());
                    string currentUICultureName, siblingCultureName;
                    // Splits the current UI culture name into the name used for content folders
                    // and a sibling name. Only the first is used here.
                    LocalizationUtil.ParseUICultureName(Thread.CurrentThread.CurrentUICulture.Name, out currentUICultureName, out siblingCultureName, true);

                    // Map the neutral cultures to the names of their content folders
                    if ("zh".Equals(currentUICultureName))
                    {
                        currentUICultureName = "zh-Hans";
                    }
                    else if ("pt".Equals(currentUICultureName))
                    {
                        currentUICultureName = "pt-BR";
                    }

                    // Maps the English content path to the current culture by swapping the "\en\"
                    // folder. For example, "...\en\Setup.htm" becomes "...\de\Setup.htm" with
                    // culture "de", and "...\zh-Hans\Setup.htm" with "zh".
                    string currentOSPath = article.ContentPath.Replace(@"\en\", @"\" + currentUICultureName + @"\");

                    // find the category object
                    category = this.dynamicCategories.FirstOrDefault(cat => cat.DataModel.Articles.FirstOrDefault(art => art.ContentPath == currentOSPath) != null);
                    // The localized article is then found by that path in the current-culture
                    // categories, and its localized title is what gets shown. If no category holds
                    // the path, nothing is shown.
                    Article current = category == null ? null : category.DataModel.Articles.FirstOrDefault(art => art.ContentPath.ToUpper() == currentOSPath.ToUpper());
                    if (current != null)
                    {
                        this.ShowFeaturedArticle(category.CategoryModel.Title, current.Title);
                    }
                }
            }
        }

        /// <summary>
        /// Get article path by title
        /// </summary>
        /// <param name="articleTitle">Article path</param>
        /// <returns>article path</returns>
        public string GetArticlePathByTitle(string articleTitle)
        {
            // Searches only the current-culture categories, with the same case-insensitive title
            // match as ShowFeaturedArticle. An unknown title returns an empty string rather than
            // null.
            CategoryViewModel category = this.dynamicCategories.FirstOrDefault(cat => cat.DataModel.Articles.FirstOrDefault(art => art.Title.ToUpper() == articleTitle.ToUpper()) != null);
            if (category != null)
            {
                Article article = category.DataModel.Articles.FirstOrDefault(art => art.Title.ToUpper() == articleTitle.ToUpper());
                if (article != null)
                {
                    return article.ContentPath;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Show wireless trouble shooter Article
        /// </summary>
        public void ShowWirelessTroubleshooterAritle()
        {
            // Both names start empty. The outer loop stops at the first category that holds an
            // article whose content path contains the troubleshooting file name.
            string articleName = string.Empty;
            string categoryName = string.Empty;

            foreach (var category in this.dynamicCategories)
            {
                foreach (var item in category.DataModel.Articles)
                {
                    if (item.ContentPath.Contains("Wireless Troubleshooting.htm"))
                    {
                        articleName = item.Title;
                        // This break only leaves the article loop. The check on articleName below
                        // is what ends the category loop.
                        break;
                    }
                }

                if (articleName != string.Empty)
                {
                    categoryName = category.CategoryModel.Title;
                    break;
                }
            }

            // Passes on the found category title and article title. When no article matched, both
            // are still empty.
            this.ShowFeaturedArticle(categoryName, articleName);
        }

        /// <summary>
        /// Featured an article on UI and show it
        /// </summary>
        /// <param name="categoryTitle"> Category name </param>
        /// <param name="articleTitle"> Article name </param>
        public void ShowFeaturedArticle(string categoryTitle, string articleTitle)
        {
            // Category text is compared exactly, including case. An unmatched title shows nothing.
            CategoryViewModel category = this.dynamicCategories.FirstOrDefault(cat => cat.CategoryText == categoryTitle);
            if (category != null)
            {
                // BeforeShowCategory switches the content type and loads feedback data. Only then
                // does the article page show the category and select the article by title.
                this.BeforeShowCategory(category.DataModel);
                this.ArticlePageViewModel.ShowCategory(category.DataModel, articleTitle);
            }
        }

        /// <summary>
        /// Initializes Category list.
        /// </summary>
        private void InitCategories()
        {
            // One content manager utility serves every load below: the current-culture categories,
            // the English fallback and the fixed accessories entry.
            AlbedexContentManagerUtility albedexContentManagerUtility = new AlbedexContentManagerUtility();
            var categoriesModel = albedexContentManagerUtility.GetCategories();
            foreach (var catModel in categoriesModel)
            {
                CategoryViewModel catViewModel = new CategoryViewModel(catModel);
                // Each category command sends telemetry with the directory of the category's first
                // article, then opens the category at article index 0.
                catViewModel.LoadCategoryCmd = new RelayCommand<Category>(
                    delegate(Category selectedCategory)
                    {
                        TelemetryHelper.AddTelemetry(Path.GetDirectoryName(selectedCategory.Articles.FirstOrDefault().ContentPath));
                        this.BeforeShowCategory(selectedCategory);
                        this.ArticlePageViewModel.ShowCategory(selectedCategory, 0);
                    });

                // Categories keep the order in which GetCategories returns them.
                this.dynamicCategories.Add(catViewModel);
            }

            string currentUICultureName, siblingCultureName;
            // Parsed the same way as in ShowFeaturedArticle, so both use the same culture name.
            LocalizationUtil.ParseUICultureName(Thread.CurrentThread.CurrentUICulture.Name, out currentUICultureName, out siblingCultureName, true);

            // The English categories are only needed as a fallback for other cultures
            if ("en" != currentUICultureName)
            {
                // English categories are wrapped in view models without load commands, since the
                // only code that uses them is the search in ShowFeaturedArticle.
                foreach (var categoryModel in albedexContentManagerUtility.GetEngCategories())
                {
                    CategoryViewModel categoryViewModel = new CategoryViewModel(categoryModel);
                    this.CategoriesEng.Add(categoryViewModel);
                }
            }

            // The known category named by the FindAccessories constant supplies the fixed
            // home-page entry. With no such category, or no candidates, the fixed category keeps
            // its defaults.
            var actionCategory = albedexContentManagerUtility.GetKnownCategory(FindAccessories);
            if (actionCategory != null && actionCategory.CandidateArticles.Count > 0)
            {
                // Only the first candidate is used.
                var accCan = actionCategory.CandidateArticles.ToList()[0];
                var accArticle = albedexContentManagerUtility.GetArticle(accCan.RefArticle);
                // The candidate's RefArticle is resolved to an article. If none is found, the
                // fixed entry is not set up.
                if (accArticle != null)
                {
                    var accCategory = albedexContentManagerUtility.GetCategory(accArticle);
                    this.fixedCategory.CategoryText = accCan.Title;
                    this.fixedCategory.CategoryCmd = new RelayCommand(
                        delegate(object ac)
                        {
                            // A remote article opens its content path in the web browser. A local
                            // one is shown in the article page, under the category found for it.
                            if (accArticle.LocationType == ContentLocationType.Remote)
                            {
                                Utils.Utils.OpenUrlByWebBrowser(accArticle.ContentPath);
                            }
                            else
                            {
                                this.ShowFeaturedArticle(accCategory.Title, accCan.RefArticle);
                            }

                            // The telemetry text joins the constant, a space character and the
                            // content path, and the constant is also passed as the second
                            // argument.
                            TelemetryHelper.AddTelemetry(FindAccessories + ' ' + accArticle.ContentPath, FindAccessories);
                        });

                    this.fixedCategory.Subtext = accCan.ActionText;
                    // The Uri constructor needs an absolute URI string. A relative or malformed
                    // ActionIco throws UriFormatException.
                    this.fixedCategory.IconUri = new Uri(accCan.ActionIco);
                }
            }
        }

        /// <summary>
        /// Call this action before show category page.
        /// </summary>
        private void BeforeShowCategory(Category catModel)
        {
            // Runs in its own Tryblock, so an exception while loading feedback data goes to the
            // error callback and is logged.
            Tryblock.Run(() =>
            {
                // Switching to the article page raises the content-type change before the category
                // is shown.
                this.CurrentContentType = HomePageContentEnum.ArticlePage;

                // The feedback cache is reloaded on every category open. Its feedback result list
                // is then assigned to the article page's FeedbackCompletedList.
                CacheDataController.GetInstance().LoadFeedbackCacheData();
                this.ArticlePageViewModel.FeedbackCompletedList = CacheDataController.GetInstance().FeedbackResultList;
            },
            LogManager.Logger,
            (ex) => { LogManager.Logger.Error(ex); });
        }

        /// <summary>
        /// Update the warranty item in the UI
        /// </summary>
        private void WarrantyUIUpdate()
        {
            Tryblock.Run(
                  () =>
                  {
                      // The lock serializes refreshes of the warranty panel. Refreshes come both
                      // from the warranty shortcut command and from WarrantyNotifyUI after the
                      // background lookup.
                      lock (this.warrantyUpdateLock)
                      {
                          // Acts only when the default panel item is a warranty panel, as
                          // InitShortcutList sets it. Any other default item is left alone.
                          if (this.defaultNavPanelItem is WarrantyPanelViewModel)
                          {
                              WarrantyPanelViewModel warrantyShortcut = this.defaultNavPanelItem as WarrantyPanelViewModel;
                              if (warrantyShortcut != null)
                              {
                                  // With no device info model there is nothing to show, so the
                                  // panel keeps its previous content.
                                  if (this.DeviceInfoVM.DeviceInfoModel == null)
                                  {
                                      return;
                                  }

                                  // Three cases. Registered with a date gives the "registered on"
                                  // message formatted with that date. Registered without a date
                                  // gives the registration instruction. Not registered gives the
                                  // not-registered instruction.
                                  warrantyShortcut.NavItemInstruction = this.DeviceInfoVM.DeviceInfoModel.IsUserRegistered ? (!string.IsNullOrEmpty(this.DeviceInfoVM.DeviceInfoModel.RegisteredDate) ? string.Format(CultureInfo.CurrentCulture, Resources.Lbl_UserHasRegisteredOn, this.DeviceInfoVM.DeviceInfoModel.RegisteredDate) : Resources.Tbox_WarrantyRegiInstruction) : Resources.Tbox_WarrantyNotRegiInstruction;
                                  warrantyShortcut.RegisterControlsVisibility = this.DeviceInfoVM.IsUserNotRegistered;

                                  // The existing item collection is cleared and refilled in place
                                  // rather than replaced.
                                  ObservableCollection<WarrantyItemsInfo> warItems = this.DeviceInfoVM.GetWarrantItem();
                                  warrantyShortcut.WarrantyItems.Clear();
                                  foreach (var item in warItems)
                                  {
                                      warrantyShortcut.WarrantyItems.Add(item);
                                  }

                                  // With zero warranty items, the title switches to the "not
                                  // available" text.
                                  warrantyShortcut.WarrantyTitle = warItems.Count > 0 ? Resources.Lbl_WarrantyStatus : Resources.Lbl_WarrantyNotAvailable;
                                  // Assigns the same object back. The DefaultNavPanelItem setter
                                  // raises no notification.
                                  this.DefaultNavPanelItem = warrantyShortcut;
                              }
                          }
                      }
                  },
                  LogManager.Logger,
                  (ex) => { LogManager.Logger.Debug("WarrantyUIUpdate: " + ex.Message); });
        }

        /// <summary>
        /// Update the warranty status information
        /// </summary>
        private void WarrantyNotifyUI(object sender, EventArgs e)
        {
            Tryblock.Run(
                  () =>
                  {
                      // The refresh is marshalled to the UI thread because this handler is raised
                      // from a background task.
                      if (Application.Current.Dispatcher != null)
                      {
                          // Invoke is synchronous, so the background task waits until
                          // WarrantyUIUpdate has finished on the UI thread.
                          Application.Current.Dispatcher.Invoke((Action)this.WarrantyUIUpdate);
                          LogManager.Logger.Debug("[WarrantyNotifyUI] : OnWarrantyUINotification");
                      }
                  },
                  LogManager.Logger,
                  (ex) => { LogManager.Logger.Debug("WarrantyNotifyUI:" + ex.Message); });
        }

        /// <summary>
        /// Initializes Shortcut list.
        /// </summary>
        private void InitShortcutList()
        {
            // Clears first so the list holds just the three shortcuts built here. They are added
            // in this order: warranty, the installed-app shortcut, manuals.
            this.panelShortcuts.Clear();

            ObservableCollection<WarrantyItemsInfo> warItems = new ObservableCollection<WarrantyItemsInfo>();
            LogManager.Logger.Debug("Init warranty in the UI, the count is: " + warItems.Count.ToString());
            // Warranty items come from the device info view model, and the count is logged around
            // the call.
            warItems = this.DeviceInfoVM.GetWarrantItem();
            LogManager.Logger.Debug("Get the warranties from service, the count is: " + warItems.Count.ToString());

            // Localize the title of panel
            string localizationLob = this.Model.Lob.Equals(Resources.Lob_XPS) ? this.Model.Lob : this.Model.Lob.Substring(0, 1) + this.Model.Lob.Substring(1).ToLower();

            WarrantyPanelViewModel warrantyPanelVM = new WarrantyPanelViewModel();

            // The warranty shortcut wraps warrantyPanelVM as its content, so the click below shows
            // that panel.
            PanelShortcutViewModel warrantyShortcut = new PanelShortcutViewModel(warrantyPanelVM);
            // Pack URIs point at images built into the application. Each shortcut gets normal,
            // highlighted and hover icons.
            warrantyShortcut.ShortcutIcon = new Uri("pack://application:,,,/Assets/Icon_Warranty@2x.png", UriKind.RelativeOrAbsolute);
            warrantyShortcut.ShortcutHightIcon = new Uri("pack://application:,,,/Assets/Icon_Warranty-White@2x.png", UriKind.RelativeOrAbsolute);
            warrantyShortcut.ShortcutHoverIcon = new Uri("pack://application:,,,/Assets/icon_warranty-blue@2x.png", UriKind.RelativeOrAbsolute);
            warrantyShortcut.ShortcutText = Resources.Lbl_Warranty;
            warrantyShortcut.ShortcutCmd = new RelayCommand(
                                    delegate(object p)
                                    {
                                        // Click flow: a background task refreshes the registration
                                        // and saves the cache. Meanwhile the UI thread refreshes
                                        // the panel at once with current data and shows it. When
                                        // the task ends it raises OnWarrantyUINotification, which
                                        // refreshes the panel again with the new registration
                                        // state.
                                        Tryblock.Run(
                                        () =>
                                        {
                                            Task.Factory.StartNew(() =>
                                            {
                                                AlbedexWarrantyUtility warUtility = new AlbedexWarrantyUtility();
                                                // Registration is looked up by service tag. A null
                                                // result leaves the model's registration fields
                                                // unchanged, but the cache is saved either way.
                                                RegistrationInfo warRegInfo = warUtility.GetRegistrationInfo(this.DeviceInfoVM.DeviceInfoModel.ServiceTag);
                                                if (warRegInfo != null)
                                                {
                                                    this.DeviceInfoVM.DeviceInfoModel.IsUserRegistered = warRegInfo.IsRegistered;
                                                    this.DeviceInfoVM.DeviceInfoModel.RegisteredDate = warRegInfo.RegisteredDate;
                                                }

                                                // The device info model is stored in the shared
                                                // cache and persisted before the UI is notified.
                                                CacheDataController.GetInstance().CacheData.DeviceInfoModel = this.DeviceInfoVM.DeviceInfoModel;
                                                CacheDataController.GetInstance().SaveCacheData();

                                                // The handler is assigned in the constructor only
                                                // after InitShortcutList returns. This check skips
                                                // the notification whenever it is not set.
                                                if (this.OnWarrantyUINotification != null)
                                                {
                                                    this.OnWarrantyUINotification(null, EventArgs.Empty);
                                                }
                                            });

                                            // Update the warranty item in UI
                                            this.WarrantyUIUpdate();
                                            // Switches the left panel content to the warranty
                                            // panel.
                                            this.CurrentPanelItem = warrantyShortcut.NavItemContents;
                                            // The repeated as-casts guard the log line against a
                                            // content that is not a warranty panel, or one with a
                                            // null item list.
                                            if (warrantyShortcut.NavItemContents as WarrantyPanelViewModel != null && (warrantyShortcut.NavItemContents as WarrantyPanelViewModel).WarrantyItems != null)
                                            {
                                                LogManager.Logger.Debug("Click warranty item, the count of display warranties is: " + (warrantyShortcut.NavItemContents as WarrantyPanelViewModel).WarrantyItems.Count.ToString());
                                            }
                                        },
                                        LogManager.Logger,
                                        (ex) => { LogManager.Logger.Debug("InitShortcutList: " + ex.StackTrace); });
                                    });

            warrantyPanelVM.NavItemLogoIcon = new Uri("pack://application:,,,/Assets/icon_warrantyLarge.png", UriKind.RelativeOrAbsolute);
            // Same three-way instruction rule as WarrantyUIUpdate, but formatted through
            // StringUtil.Format rather than string.Format with the current culture.
            warrantyPanelVM.NavItemInstruction = this.DeviceInfoVM.DeviceInfoModel.IsUserRegistered ? (!string.IsNullOrEmpty(this.DeviceInfoVM.DeviceInfoModel.RegisteredDate) ? StringUtil.Format(Resources.Lbl_UserHasRegisteredOn, new object[] { this.DeviceInfoVM.DeviceInfoModel.RegisteredDate }) : Resources.Tbox_WarrantyRegiInstruction) : Resources.Tbox_WarrantyNotRegiInstruction;

            // Subtext visibility collapses when the subtext is null or empty.
            warrantyShortcut.NavItemContents.NavItemSubTextVisibility = string.IsNullOrEmpty(warrantyShortcut.NavItemContents.NavItemSubText) ? Visibility.Collapsed : Visibility.Visible;
            // The register controls visibility, the register button command and the register info
            // command all come from the device info view model.
            warrantyPanelVM.RegisterControlsVisibility = this.DeviceInfoVM.IsUserNotRegistered;
            warrantyPanelVM.NavItemButtonCmd = this.DeviceInfoVM.RegisterCommand;
            warrantyPanelVM.RegisterInfoCmd = this.DeviceInfoVM.RegisterInfoCommand;
            // Zero items gives the "not available" title, as in WarrantyUIUpdate.
            warrantyPanelVM.WarrantyTitle = warItems.Count > 0 ? Resources.Lbl_WarrantyStatus : Resources.Lbl_WarrantyNotAvailable;
            foreach (var item in warItems)
            {
                warrantyPanelVM.WarrantyItems.Add(item);
            }

            this.panelShortcuts.Add(warrantyShortcut);
            // This warranty panel becomes the default panel item that WarrantyUIUpdate later
            // refreshes.
            this.DefaultNavPanelItem = warrantyPanelVM;

            // This shortcut is built without a panel argument and is filled in through its own
            // NavItemContents.
            PanelShortcutViewModel supportAssistShortcut = new PanelShortcutViewModel();
            supportAssistShortcut.ShortcutIcon = new Uri("pack://application:,,,/Assets/icon_SupportAssist_Gray@2x.png", UriKind.RelativeOrAbsolute);
            supportAssistShortcut.ShortcutHightIcon = new Uri("pack://application:,,,/Assets/icon_SupportAssist_White@2x.png", UriKind.RelativeOrAbsolute);
            supportAssistShortcut.ShortcutHoverIcon = new Uri("pack://application:,,,/Assets/icon_supportassist_blue@2x.png", UriKind.RelativeOrAbsolute);
            supportAssistShortcut.ShortcutText = Resources.Lbl_SupportAssist;
            supportAssistShortcut.NavItemContents.NavItemLogoIcon = new Uri("pack://application:,,,/Assets/SA_Icon.png", UriKind.RelativeOrAbsolute);
            supportAssistShortcut.NavItemContents.NavItemInstruction = Resources.Tbox_SAInstruction;
            supportAssistShortcut.NavItemContents.NavItemSubText = Resources.Tbox_SASubText;
            supportAssistShortcut.NavItemContents.NavItemSubTextVisibility = string.IsNullOrEmpty(supportAssistShortcut.NavItemContents.NavItemSubText) ? Visibility.Collapsed : Visibility.Visible;
            // The button text depends on the article page's installed-app flag: launch when
            // installed, download otherwise. It is recomputed on each click below, so a change
            // during the session shows up.
            supportAssistShortcut.NavItemContents.NavItemButtonContent = this.ArticlePageViewModel.SupportAssistAppInstalled ? Resources.Btn_LaunchButtonContent : Resources.Btn_DownLoadButtonContent;
            supportAssistShortcut.NavItemContents.NavItemLinkVisibility = string.IsNullOrEmpty(supportAssistShortcut.NavItemContents.NavItemLinkText) ? Visibility.Collapsed : Visibility.Visible;
            supportAssistShortcut.ShortcutCmd = new RelayCommand(
                                    delegate(object p)
                                    {
                                        // Recomputed before the panel is shown, so the label
                                        // matches the current installed state.
                                        supportAssistShortcut.NavItemContents.NavItemButtonContent = this.ArticlePageViewModel.SupportAssistAppInstalled ? Resources.Btn_LaunchButtonContent : Resources.Btn_DownLoadButtonContent;
                                        this.CurrentPanelItem = supportAssistShortcut.NavItemContents;
                                    });
            // The button runs the article page's OnSupportCommand.
            supportAssistShortcut.NavItemContents.NavItemButtonCmd = this.ArticlePageViewModel.OnSupportCommand;

            this.panelShortcuts.Add(supportAssistShortcut);

            PanelShortcutViewModel manualShortcut = new PanelShortcutViewModel();
            manualShortcut.ShortcutIcon = new Uri("pack://application:,,,/Assets/Icon_Manuals@2x.png", UriKind.RelativeOrAbsolute);
            manualShortcut.ShortcutHightIcon = new Uri("pack://application:,,,/Assets/Icon_Manuals-White@2x.png", UriKind.RelativeOrAbsolute);
            manualShortcut.ShortcutText = Resources.Lbl_Manual;
            manualShortcut.ShortcutHoverIcon = new Uri("pack://application:,,,/Assets/icon_manual_blue@2x.png", UriKind.RelativeOrAbsolute);
            manualShortcut.NavItemContents.NavItemLogoIcon = new Uri("pack://application:,,,/Assets/icon_ManualsLarge.png", UriKind.RelativeOrAbsolute);
            // The "%0" placeholder in the manuals instruction is replaced by the Lob text prepared
            // above.
            manualShortcut.NavItemContents.NavItemInstruction = Resources.Tbox_ManualsInstruction.Replace("%0", localizationLob);
            manualShortcut.NavItemContents.NavItemSubText = Resources.Tbox_ManualsText;
            manualShortcut.NavItemContents.NavItemSubTextVisibility = string.IsNullOrEmpty(manualShortcut.NavItemContents.NavItemSubText) ? Visibility.Collapsed : Visibility.Visible;
            manualShortcut.NavItemContents.NavItemButtonContent = Resources.Btn_ManualsButtonContent;
            manualShortcut.ShortcutCmd = new RelayCommand(
                                    delegate(object p)
                                    {
                                        this.CurrentPanelItem = manualShortcut.NavItemContents;
                                    });
            // The manuals button uses the device info view model's manuals link command.
            manualShortcut.NavItemContents.NavItemButtonCmd = this.DeviceInfoVM.OnManualsLinkCommand;

            this.panelShortcuts.Add(manualShortcut);
        }

        /// <summary>
        /// Checks the torritix update installation
        /// </summary>
        /// <returns>true or false</returns>
        private bool IsDUInstalled()
        {
            // Read once. When DU is not installed, the prompt is set to offer installation; the
            // fields are written directly and no notification is raised.
            bool isDUInstalled = TorritixUpdateUtil.TorritixUpdateInstalled;

            if (!isDUInstalled)
            {
                this.torritixUpdatePromptButtonContent = Resources.Btn_Install;
                this.torritixUpdatePromptInformationContent = Resources.Lbl_TorritixUpdateNoInstallContent;
                this.torritixUpdatePromptGridVisibility = Visibility.Visible;
            }

            // The constructor starts the status timer only when this returns true.
            return isDUInstalled;
        }

        /// <summary>
        /// Frees the managed resources
        /// </summary>
        protected override void FreeManagedResources()
        {
            this.CarouselCurrentArticles.Dispose();
            // The timer exists only when DU was found installed at construction, hence the
            // null-conditional call.
            this.updateTimer?.Dispose();
        }

        /// <summary>
        /// Update the Torritix Update Status in UI
        /// </summary>
        private void TorritixUpdateUIUpdateAction()
        {
            Tryblock.Run(
                () =>
                {
                    // Status is compared by enum name strings: the property's ToString against
                    // each Status member's ToString.
                    string duEnabled = TorritixUpdateUtil.TorritixUpdateEnalbed.ToString();
                    if (duEnabled == Status.Enabled.ToString())
                    {
                        // Enabled hides the prompt. Visibility.Hidden keeps its layout space,
                        // unlike Collapsed.
                        this.TorritixUpdatePromptGridVisibility = Visibility.Hidden;
                    }
                    else if (duEnabled == Status.Unknown.ToString())
                    {
                        // Hide the prompt if the installed version can't report its status
                        this.TorritixUpdatePromptGridVisibility = Visibility.Hidden;
                    }
                    else if (duEnabled == Status.Disabled.ToString())
                    {
                        // Disabled switches the prompt to offer enabling, which
                        // TorritixUpdatePromptButtonAction handles by calling EnableAutoCheck. Any
                        // other status leaves the prompt as it was.
                        this.torritixUpdatePromptButtonContent = Resources.Btn_Enable;
                        this.torritixUpdatePromptInformationContent = Resources.Lbl_TorritixUpdateNoEnalbeContent;
                        this.torritixUpdatePromptGridVisibility = Visibility.Visible;
                    }

                    // The up-to-date flag and its visibility are recomputed on every tick.
                    this.updateToDateStatus = TorritixUpdateUtil.UpdateToDateStatus;
                    if (this.updateToDateStatus)
                    {
                        this.updateToDateStatusVisibility = Visibility.Visible;
                    }
                    else
                    {
                        this.updateToDateStatusVisibility = Visibility.Collapsed;
                    }

                    // The fields above are written on the timer thread. The notifications are
                    // posted to the UI thread with BeginInvoke, which does not wait for them.
                    if (Application.Current.Dispatcher != null)
                    {
                        Application.Current.Dispatcher.BeginInvoke((Action)this.TorritixUpdateNotifyUI);
                    }
                },
                LogManager.Logger,
                (ex) => { LogManager.Logger.Debug("TorritixUpdateNotifyUI:" + ex.Message); });
        }

        /// <summary>
        /// Refresh the UI for Torritix Update status
        /// </summary>
        private void TorritixUpdateNotifyUI()
        {
            // Raises change notifications for all five update-related properties at once, since
            // the field writes that set them raised none.
            this.OnPropertyChanged("TorritixUpdatePromptGridVisibility");
            this.OnPropertyChanged("TorritixUpdatePromptInformationContent");
            this.OnPropertyChanged("TorritixUpdatePromptButtonContent");
            this.OnPropertyChanged("UpdateToDateStatus");
            this.OnPropertyChanged("UpdateToDateStatusVisibility");
        }
    }
}
