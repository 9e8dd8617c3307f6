/*
 * Drives an article page: it loads a category's articles into a bound list, tracks the selected
 * article with per-selection telemetry, and builds a promo line whose hyperlink either launches a
 * locally installed support launcher or opens a localized web page. A per-article feedback bar is
 * shown by three dispatcher timers: a preparation timer waits a given delay and then starts a
 * fade-in, and two opacity ramps fade the bar in and out. The Yes, No and Close commands record
 * the article title in FeedbackCompletedList, persist it through CacheDataController and fade the
 * bar out, and titles already recorded stop any fade-in. CurCategory, ArticleIndexInCategory and
 * FeedbackCompletedList must be set before a feedback command or timer tick runs.
 */
namespace LearningCenterApp.ViewModels
{
    #region

    using System;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Threading;
    using Torritix.Client.Framework;
    using Torritix.Client.LearningCenter.UI.Common;
    using Torritix.Tribbles.Plugins.ContentManager.Contracts;
    using LearningCenterApp.Controller;
    using LearningCenterApp.Controls;
    using LearningCenterApp.Properties;
    using LearningCenterApp.Utils;
    using Utils = global::LearningCenterApp.Utils;
    using LearningCenterApp.Utils.Log;

    #endregion

    /// <summary>
    ///     ContentManagementViewModel
    /// </summary>
    public class ContentManagementViewModel : ViewModelBase
    {
        /// <summary>
        /// Both fade timers tick every 0.05 s and move opacity by 0.05, so a full fade from 0 to 1
        /// or back takes about 20 ticks, roughly one second.
        /// </summary>
        private readonly DispatcherTimer timerForFadeOut = new DispatcherTimer();
        private readonly DispatcherTimer timerForFadeIn = new DispatcherTimer();
        /// <summary>
        /// Delay timer before the feedback bar appears; its interval is set on each
        /// ParpareFeedbackBarShow call, and it keeps ticking until the bar is fully visible.
        /// </summary>
        private readonly DispatcherTimer parpreShowFeedbackBarTimer = new DispatcherTimer();
        /// <summary>
        /// Border whose Opacity the timers animate; set by ParpareFeedbackBarShow or
        /// ShowFeedbackBar, and every tick handler dereferences it, so it must be set before any
        /// timer starts.
        /// </summary>
        private Border articleFeedbackBorder;
        /// <summary>
        /// Keyed by article title; a present key means feedback for that title has been given, and
        /// the fade-in is suppressed.
        /// </summary>
        private SerializableDictionary<string, bool> feedbackCompletedList;
        private ObservableCollection<Article> contentlist = new ObservableCollection<Article>();
        private string contentTitle;
        private int selectIndex;
        /// <summary>
        /// When true, the next in-range SelectIndex assignment sends no telemetry and resets this
        /// flag, so exactly one selection event is suppressed.
        /// </summary>
        private bool sentTelemetryEvent;
        private ObservableCollection<Inline> supportAssistAppPromtInfo = new ObservableCollection<Inline>();

        /// <summary>
        ///     Initializes a new instance of the <see cref="ContentManagementViewModel" /> class.
        /// </summary>
        public ContentManagementViewModel()
        {
            // The preparation timer gets no interval here; each ParpareFeedbackBarShow call
            // supplies one.
            this.parpreShowFeedbackBarTimer.Tick += this.ParpareShowFeedbackBarTimer_Tick;
            this.timerForFadeIn.Interval = TimeSpan.FromSeconds(0.05);
            this.timerForFadeOut.Interval = TimeSpan.FromSeconds(0.05);
            this.timerForFadeIn.Tick += this.OnFadeInTick;
            this.timerForFadeOut.Tick += this.OnFadeOutTick;
        }

        /// <summary>
        /// Gets or sets a value indicating whether event has been sent
        /// </summary>
        public bool SentTelemetryEvent
        {
            get
            {
                return this.sentTelemetryEvent;
            }

            set
            {
                this.sentTelemetryEvent = value;
            }
        }

        /// <summary>
        ///     Gets or sets ContentTitle
        /// </summary>
        public string ContentTitle
        {
            get
            {
                return this.contentTitle;
            }

            set
            {
                this.contentTitle = value;
                this.OnPropertyChanged("ContentTitle");
            }
        }

        public Action<HomePageContentEnum> UpdateHomePageContentAction { get; set; }

        /// <summary>
        ///     Gets or sets ContentList
        /// </summary>
        public ObservableCollection<Article> ContentList
        {
            get
            {
                return this.contentlist;
            }

            set
            {
                this.contentlist = value;
            }
        }

        /// <summary>
        ///     Gets or sets Selected Index
        /// </summary>
        public int SelectIndex
        {
            get
            {
                return this.selectIndex;
            }

            set
            {
                // Runs inside Tryblock so any exception is logged instead of reaching the binding.
                // Example with 3 articles: setting 2 sends telemetry for
                // contentlist[2].ContentPath, or only clears the suppression flag if it was set.
                Tryblock.Run(
                    new Action(
                        () =>
                        {
                            this.selectIndex = value;
                            this.OnPropertyChanged("SelectIndex");
                            // An index of -1 or one past the list still raises the change, but
                            // sends no telemetry and leaves the suppression flag untouched.
                            if (this.selectIndex >= 0 && this.selectIndex < this.contentlist.Count)
                            {
                                if (!this.sentTelemetryEvent)
                                {
                                    TelemetryHelper.AddTelemetry(this.contentlist[this.selectIndex].ContentPath, "");
                                }
                                else
                                {
                                    this.sentTelemetryEvent = false;
                                }
                            }
                        }),
                    LogManager.Logger,
                    (ex) => { LogManager.Logger.Error("SelectIndex:" + ex.Message); });
            }
        }

        /// <summary>
        ///     Gets SupportAssistAppPromtInfo
        /// </summary>
        public ObservableCollection<Inline> SupportAssistAppPromtInfo
        {
            get
            {
                return this.supportAssistAppPromtInfo;
            }
        }

        /// <summary>
        /// Gets PromoText 
        /// </summary>
        public string PromoText
        {
            get
            {
                return Utils.Utils.GetInlinesText(this.supportAssistAppPromtInfo);
            }
        }

        /// <summary>
        /// Gets or sets OnBackClick
        /// </summary>
        public EventHandler OnBackClick { get; set; }

        /// <summary>
        ///     Gets OnBackCommand
        /// </summary>
        public ICommand OnBackCommand
        {
            get
            {
                // A new RelayCommand is created on every get; the back handler runs first with a
                // null sender, then the back telemetry is recorded.
                return new RelayCommand(
                    p =>
                    {
                        if (OnBackClick != null)
                        {
                            OnBackClick.Invoke(null, EventArgs.Empty);
                        }

                        this.AddBackTelemetry();
                    });
            }
        }

        /// <summary>
        ///     Gets OnSupportCommand
        /// </summary>
        public ICommand OnSupportCommand
        {
            get
            {
                return new RelayCommand(p => { this.LaunchSupportAssist(); });
            }
        }

        /// <summary>
        /// Gets OnYesCommand
        /// </summary>
        public ICommand OnYesCommand
        {
            get
            {
                return new RelayCommand<Button>(
                    p =>
                    {
                        // The rated article is taken from the full category at
                        // ArticleIndexInCategory, which only the title overload of ShowCategory
                        // sets, not from SelectIndex in the capped ContentList.
                        TelemetryHelper.AddTelemetry(this.CurCategory.Articles.ToList()[this.ArticleIndexInCategory].ContentPath, "Yes");
                        // Recording the title first means any fade-in tick still pending stops at
                        // its feedback check instead of showing the bar again.
                        this.SaveFeedbackInfo();
                        Thread.Sleep(2);
                        // This only starts the fade-out timer; the bar collapses later, once its
                        // opacity drops below 0.05.
                        this.OnFadeOut(null, null);
                    });
            }
        }

        /// <summary>
        /// Gets OnNoCommand
        /// </summary>
        public ICommand OnNoCommand
        {
            get
            {
                return new RelayCommand<Button>(
                    p =>
                    {
                        TelemetryHelper.AddTelemetry(this.CurCategory.Articles.ToList()[this.ArticleIndexInCategory].ContentPath, "No");
                        this.SaveFeedbackInfo();
                        Thread.Sleep(2);
                        this.OnFadeOut(null, null);
                    });
            }
        }

        /// <summary>
        /// Gets OnCloseCommand
        /// </summary>
        public ICommand OnCloseCommand
        {
            get
            {
                return new RelayCommand<Button>(
                    p =>
                    {
                        // Close marks the article as done exactly like Yes and No, but records no
                        // rating telemetry.
                        this.SaveFeedbackInfo();
                        Thread.Sleep(2);
                        this.OnFadeOut(null, null);
                    });
            }
        }

        /// <summary>
        ///     Gets a value indicating whether SupportAssist is installed
        /// </summary>
        public bool SupportAssistAppInstalled
        {
            get
            {
                // True when either of the two candidate launcher paths exists on disk.
                string supportAssistAppPath = string.Empty;
                string myTorritixAppPath = string.Empty;
                this.GetSupportAssistApp(out supportAssistAppPath, out myTorritixAppPath);
                return File.Exists(supportAssistAppPath) || File.Exists(myTorritixAppPath);
            }
        }

        /// <summary>
        ///     launch SupportAssist
        /// </summary>
        public void LaunchSupportAssist()
        {
            string supportAssistPath = string.Empty;
            string myTorritixPath = string.Empty;

            this.GetSupportAssistApp(out supportAssistPath, out myTorritixPath);

            // The first path is tried first; if Process.Start throws, the error handler tries the
            // second path, and a failure there is handled by the inner Tryblock with no logger.
            // The launch telemetry is recorded whether or not either start succeeded.
            if (this.SupportAssistAppInstalled)
            {
                Tryblock.Run(
                    () =>
                    {
                        Process.Start(supportAssistPath);
                    },
                    null,
                    (ex) =>
                    {
                        Tryblock.Run(()=> 
                        {
                            Process.Start(myTorritixPath);
                        },null);
                    });

                TelemetryHelper.AddTelemetry("Launch SupportAssist button", "");
            }
            else
            {
                // The parsed country fills placeholder {0} and the language fills {1}, both taken
                // from the current UI culture.
                string promoUrl = "http://www.vendor.example/support/contents/{0}/{1}/04/article/Product-Support/Self-support-Knowledgebase/software-and-downloads/support-center";
                string language = string.Empty;
                string country = string.Empty;
                LocalizationUtil.ParseUICultureName(Thread.CurrentThread.CurrentUICulture.Name, out language, out country, true);
                promoUrl = string.Format(CultureInfo.CurrentCulture, promoUrl, country, language);
                // The browser opens only if the network check passes, but the download telemetry
                // is recorded either way.
                if (Utils.Utils.CheckNetworkStatus())
                {
                    Utils.Utils.OpenUrlByWebBrowser(promoUrl);
                }

                TelemetryHelper.AddTelemetry(Resources.SupportAssistDownloadEvent + " " + promoUrl, Resources.SupportAssistDownloadEvent);
            }
        }

        /// <summary>
        ///     Gets OnGetMoreSupportOnTorritixComCmd
        /// </summary>
        public ICommand OnGetMoreSupportOnTorritixComCmd
        {
            get
            {
                return new RelayCommand<Button>(
                    btn =>
                    {
                        // The three placeholders take the country, the language and the device
                        // service tag, in that order.
                        string promoUrl = "http://www.vendor.example/support/home/{0}/{1}/04/product-support/servicetag/{2}/research";
                        string currentUICultureName = Thread.CurrentThread.CurrentUICulture.Name;
                        string language = string.Empty;
                        string country = string.Empty;
                        string serviceTag = string.Empty;
                        LocalizationUtil.ParseUICultureName(currentUICultureName, out language, out country, true);
                        // The service tag comes from the main window's view model; if the window
                        // or its DataContext is of another type, the tag stays empty and the URL
                        // is still built and opened.
                        MainwindowReplacement mainWindow = Application.Current.MainWindow as MainwindowReplacement;
                        if (mainWindow != null)
                        {
                            MainWindowViewModel windowviewmodel = mainWindow.DataContext as MainWindowViewModel;
                            if (windowviewmodel != null)
                            {
                                serviceTag = windowviewmodel.DeviceInfoVM.ServiceTag;
                            }
                        }

                        promoUrl = string.Format(CultureInfo.CurrentCulture, promoUrl, country, language, serviceTag);
                        if (Utils.Utils.CheckNetworkStatus())
                        {
                            Utils.Utils.OpenUrlByWebBrowser(promoUrl);
                        }

                        TelemetryHelper.AddTelemetry("See more topics " + promoUrl, "");
                    });
            }
        }

        /// <summary>
        ///     Gets or sets FeedbackCompletedList
        /// </summary>
        public SerializableDictionary<string, bool> FeedbackCompletedList
        {
            get
            {
                return this.feedbackCompletedList;
            }

            set
            {
                this.feedbackCompletedList = value;
            }
        }

        /// <summary>
        ///     Gets or sets CurCategory
        /// </summary>
        public Category CurCategory { get; set; }

        /// <summary>
        ///     Gets or sets ArticleIndexInCategory
        /// </summary>
        public int ArticleIndexInCategory { get; set; }

        /// <summary>
        ///     Get SupportAssist App
        /// </summary>
        /// <param name="supportAssistAppPath">pcdlauncher.exe path</param>
        public void GetSupportAssistApp(out string supportAssistAppPath, out string myTorritixPath)
        {
            // Both candidate launcher paths sit under the Program Files folder reported for the
            // current process.
            string programFilesPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            supportAssistAppPath = Path.Combine(programFilesPath, @"Torritix\SupportAssist\pcdlauncher.exe");
            myTorritixPath = Path.Combine(programFilesPath, @"My Torritix\pcdlauncher.exe");
        }

        /// <summary>
        /// prepare feedback bar show control
        /// </summary>
        /// <param name="container">container which to be shown</param>
        /// <param name="delay">delay time</param>
        public void ParpareFeedbackBarShow(Border container, int delay = 0)
        {
            // Stopping first restarts the countdown, so a repeated call replaces the target border
            // and the delay instead of adding a second wait. The delay is in whole seconds.
            this.parpreShowFeedbackBarTimer.Stop();
            this.articleFeedbackBorder = container;
            this.parpreShowFeedbackBarTimer.Interval = TimeSpan.FromSeconds(delay);
            this.parpreShowFeedbackBarTimer.Start();
        }

        /// <summary>
        ///     ShowCategory
        /// </summary>
        /// <param name="category">Category</param>
        public void ShowCategory(Category category, string featuredArticleTitle)
        {
            Tryblock.Run(() =>
                {
                    if (category != null)
                    {
                        this.CurCategory = category;
                        // Holds the position of the article whose title matches; it stays 0 if no
                        // title matches.
                        int selectindex = 0;
                        // ContentList holds at most 10 articles, but the loop below walks the
                        // whole category. A matching index of 10 or more therefore selects outside
                        // the list, and the SelectIndex range check then skips telemetry.
                        this.UpdateContent(category);
                        int index = 0;
                        foreach (var article in category.Articles)
                        {
                            // Every article with a matching title is handled. After a low-priority
                            // match the loop continues, and after a high-priority match it breaks
                            // once the page control is found.
                            if (article.Title == featuredArticleTitle)
                            {
                                selectindex = index;
                                this.ArticleIndexInCategory = index;
                                // Priority 10 or more opens the article directly in the page's
                                // browser with the list selection cleared. Example: priority 12,
                                // title not yet rated, feedback border present: navigate, collapse
                                // the bar, then fade it in after 15 s.
                                if (article.Priority >= 10)
                                {
                                    ContentManagmentControl contentManagmentControl = Application.Current.MainWindow.FindName("contentManagementControl") as ContentManagmentControl;
                                    string url = article.ContentPath;
                                    // Telemetry is sent here directly because the SelectIndex = -1
                                    // assignment below is out of range and sends none.
                                    if (this.sentTelemetryEvent == false)
                                    {
                                        TelemetryHelper.AddTelemetry(article.ContentPath, "");
                                    }

                                    this.SelectIndex = -1;
                                    if (contentManagmentControl != null)
                                    {
                                        contentManagmentControl.webBrowser.Navigate(url);
                                        contentManagmentControl.SetArticleFeedbackCollapse();

                                        // Skips the feedback bar when this title already has
                                        // feedback or the control has no feedback border, but
                                        // still ends the search.
                                        if (this.FeedbackCompletedList.ContainsKey(this.CurCategory.Articles.ToList()[this.ArticleIndexInCategory].Title) 
                                            || contentManagmentControl.ArticleFeedbackBorder == null)
                                        {
                                            break;
                                        }

                                        this.ParpareFeedbackBarShow(contentManagmentControl.ArticleFeedbackBorder, 15);
                                        break;
                                    }
                                }
                                else
                                {
                                    // For a lower priority, the list selection changes, and the
                                    // SelectIndex setter sends the telemetry.
                                    this.SelectIndex = selectindex;
                                }
                            }

                            index++;
                        }

                        // The title and the promo are refreshed after the loop, including when it
                        // ended with a break.
                        this.ContentTitle = category.Title;
                        this.UpdateSupportAssistPromptInfo();
                    }
                },
                LogManager.Logger,
                (ex) => { LogManager.Logger.Error(string.Format("ShowCategory:{0}", ex.Message)); });
        }

        /// <summary>
        ///     ShowCategory
        /// </summary>
        /// <param name="category">Category
        /// </param>
        /// <param name="articleIndex">integer
        /// </param>
        public void ShowCategory(Category category, int articleIndex = 0)
        {
            // Unlike the title overload, this one schedules no feedback bar and leaves
            // ArticleIndexInCategory unchanged, and it runs without Tryblock.
            if (category != null)
            {
                this.CurCategory = category;
                this.UpdateContent(category);
                this.ContentTitle = category.Title;
                this.SelectIndex = articleIndex;
                this.UpdateSupportAssistPromptInfo();
            }
        }

        /// <summary>
        /// Show article bar
        /// </summary>
        /// <param name="container">container
        /// </param>
        public void ShowFeedbackBar(Border container)
        {
            this.articleFeedbackBorder = container;
            this.OnFadeIn(null, null);
        }

        /// <summary>
        /// update web page's content
        /// </summary>
        /// <param name="category">category</param>
        private void UpdateContent(Category category)
        {
            // Only the first 10 articles are listed; a category of 25 articles shows articles 1 to
            // 10.
            this.ContentList.Clear();
            foreach (Article article in category.Articles)
            {
                this.ContentList.Add(article);
                if (this.ContentList.Count >= 10)
                {
                    break;
                }
            }
        }

        /// <summary>
        ///     UpdateSupportAssistPromptInfo
        /// </summary>
        private void UpdateSupportAssistPromptInfo()
        {
            string prompt = string.Empty;
            if (this.SupportAssistAppInstalled)
            {
                prompt = Resources.Promo_SAinstalled;
            }
            else
            {
                prompt = Resources.Promo_SANotinstalled;
            }

            // Removing from the end keeps the remaining indices valid while the bound collection
            // shrinks item by item.
            for (int i = this.supportAssistAppPromtInfo.Count - 1; i >= 0; i--)
            {
                Inline inline = this.supportAssistAppPromtInfo[i];
                this.supportAssistAppPromtInfo.Remove(inline);
            }

            // The prompt is split around the link text: part 0 goes before the hyperlink and part
            // 1 after it. Example: "Use X now" with link text "X" gives "Use " and " now". The
            // resource text must contain the link text at least once, and any text after a second
            // occurrence is dropped.
            string[] promptParts = prompt.Split(new string[] { Resources.Promo_SupportAssistApp }, StringSplitOptions.None);
            this.supportAssistAppPromtInfo.Add(new Run(promptParts[0]));
            Hyperlink link = new Hyperlink(new Run(Resources.Promo_SupportAssistApp));
            link.Command = this.OnSupportCommand;
            // The link gets a fixed opaque blue foreground, and its underline is removed.
            link.Foreground = new SolidColorBrush(Color.FromArgb(255, 0, 125, 184));
            link.TextDecorations = null;
            this.supportAssistAppPromtInfo.Add(link);
            this.supportAssistAppPromtInfo.Add(new Run(promptParts[1]));
        }

        /// <summary>
        ///     AddBackTelemetry
        /// </summary>
        private void AddBackTelemetry()
        {
            if (this.CurCategory != null)
            {
                // The category name is the directory part of the first article's ContentPath, so
                // the category needs at least one article. Example: "a/b/page.htm" gives "a/b".
                string categoryName = Path.GetDirectoryName(this.CurCategory.Articles.FirstOrDefault().ContentPath);
                TelemetryHelper.AddTelemetry(StringUtil.Format("Go Back: {0} Category Page button", categoryName), "");
            }
        }

        /// <summary>
        /// The timer event to make the border punch out from browser 
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void OnFadeOutTick(object sender, EventArgs e)
        {
            // Subtracting 0.05 twenty times from 1 may not land exactly on 0, so the check uses
            // less-than 0.05, then snaps opacity to 0 and collapses the host.
            this.articleFeedbackBorder.Opacity -= 0.05;
            if (this.articleFeedbackBorder.Opacity < 0.05)
            {
                this.timerForFadeOut.Stop();
                this.articleFeedbackBorder.Opacity = 0;
                this.SetFeedbackVisibility(System.Windows.Visibility.Collapsed);
            }
        }

        /// <summary>
        /// The timer event to make the border show in browser 
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void OnFadeInTick(object sender, EventArgs e)
        {
            // A title already rated stops the fade-in before anything becomes visible.
            if (this.feedbackCompletedList.ContainsKey(this.CurCategory.Articles.ToList()[this.ArticleIndexInCategory].Title))
            {
                this.timerForFadeIn.Stop();
                return;
            }

            // This runs on every tick, but SetFeedbackVisibility writes only when the visibility
            // actually changes.
            this.SetFeedbackVisibility(System.Windows.Visibility.Visible);

            this.articleFeedbackBorder.Opacity += 0.05;
            // Stops at full opacity and clamps to exactly 1, which the preparation tick tests for.
            if (this.articleFeedbackBorder.Opacity >= 1)
            {
                this.timerForFadeIn.Stop();
                this.articleFeedbackBorder.Opacity = 1;
            }
        }

        /// <summary>
        /// set the visibility of feedback bar
        /// </summary>
        /// <param name="visual">visual value</param>
        private void SetFeedbackVisibility(Visibility visual)
        {
            // Changes the visibility of the hosting WindowsFormsHost, not of the animated border.
            // It acts only when the main window is of that type and the article grid is visible,
            // and any failed lookup leaves things unchanged.
            Tryblock.Run(
                () =>
                {
                    if (Application.Current.MainWindow is MainwindowReplacement)
                    {
                        Grid articlePageGrid = Application.Current.MainWindow.FindName("ArticlepageGrid") as Grid;
                        if ((articlePageGrid != null) && (articlePageGrid.Visibility == Visibility.Visible))
                        {
                            UserControl contentManagementControl = articlePageGrid.FindName("contentManagementControl") as UserControl;
                            if (contentManagementControl != null)
                            {
                                var articleFeedbackContainer = contentManagementControl.FindName("ArticleFeedbackContainer") as System.Windows.Forms.Integration.WindowsFormsHost;
                                if ((articleFeedbackContainer != null) && (articleFeedbackContainer.Visibility != visual))
                                {
                                    articleFeedbackContainer.Visibility = visual;
                                }
                            }
                        }
                    }
                },
                LogManager.Logger,
                (ex) =>
                {
                    LogManager.Logger.Debug("SetFeedbackVisibility exception: " + ex.Message);
                });
        }

        /// <summary>
        ///     OnFadeOut
        /// </summary>
        /// <param name="sender">
        ///     parameter 1
        /// </param>
        /// <param name="e">
        ///     parameter 2
        /// </param>
        private void OnFadeOut(object sender, RoutedEventArgs e)
        {
            this.timerForFadeOut.Start();
        }

        /// <summary>
        ///     OnFadeIn
        /// </summary>
        /// <param name="sender">
        ///     parameter 1
        /// </param>
        /// <param name="e">
        ///     parameter 2
        /// </param>
        private void OnFadeIn(object sender, RoutedEventArgs e)
        {
            // Stopping the preparation timer first keeps it from restarting the fade-in while it
            // runs.
            this.parpreShowFeedbackBarTimer.Stop();
            this.timerForFadeIn.Start();
        }

        /// <summary>
        /// The tick
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void ParpareShowFeedbackBarTimer_Tick(object sender, EventArgs e)
        {
            // If the bar is already fully shown, the preparation timer stops here; otherwise
            // OnFadeIn stops it and starts the fade, so it normally ticks once.
            if (this.articleFeedbackBorder.Opacity >= 1 && this.articleFeedbackBorder.Visibility == System.Windows.Visibility.Visible)
            {
                this.parpreShowFeedbackBarTimer.Stop();
                return;
            }

            this.OnFadeIn(null, null);
        }

        /// <summary>
        /// Save feedback info 
        /// </summary>
        private void SaveFeedbackInfo()
        {
            // Articles that share a title share one entry, so rating one article marks all of them
            // as done. The same dictionary is then handed to the cache controller singleton and
            // saved.
            this.feedbackCompletedList[this.CurCategory.Articles.ToList()[this.ArticleIndexInCategory].Title] = true;
            CacheDataController.GetInstance().FeedbackResultList = this.feedbackCompletedList;
            CacheDataController.GetInstance().SaveFeedbackCacheData();
        }
    }
}
