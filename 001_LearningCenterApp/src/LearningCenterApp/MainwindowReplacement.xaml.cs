/*
 * Runs the learning center's main window: it sizes its layout from the primary screen, routes
 * mouse, touch and key input, and reacts to the main view model. The constructor sets a
 * MainWindowViewModel as DataContext, then builds the XAML tree, then fills the screen-scaled size
 * properties, and only then sizes the service code row, because that row reads both the named
 * elements and those scaled values. Preview mouse and touch handlers close the left navigation
 * panel, the search focus and the search popup when a press lands outside their screen rectangles.
 * Changes to the view model's content type swap a single reused feedback control in and out.
 * Carousel touch handlers turn horizontal swipes into slide animations and short taps into an
 * image press, and the command-line arguments held in inputargs open an article once the window
 * has loaded.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Interop;
using System.ComponentModel;
using LearningCenterApp.Properties;
using System.Diagnostics;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Windows.Controls.Primitives;
using LearningCenterApp.Secondary_classes;
using LearningCenterApp.Utils;
using LearningCenterApp.BLL;
using LearningCenterApp.UIHelper;
using Torritix.Client.LearningCenter.UI.Common;
using LearningCenterApp.Utils.Log;
using LearningCenterApp.InternalData;
using Torritix.Client.Framework;
using LearningCenterApp.Utils.CsExWB;
using System.Security;

namespace LearningCenterApp
{
    /// <summary>
    /// Interaction logic for MainwindowReplacement.xaml
    /// </summary>
    public partial class MainwindowReplacement : Window, INotifyPropertyChanged,IDisposable
    {
        /// <summary>
        /// Touch-down and touch-up positions, each measured relative to the carousel button that
        /// was touched. Both carousel buttons share these fields, and only their X values are
        /// compared to tell a tap from a swipe.
        /// </summary>
        Point pointTouchDown;
        Point pointTouchUp;

        #region private variable for context resource

        /// <summary>
        /// Index of the last shortcut picked in the left list. It starts at 0, so a first pick of
        /// index 0 is treated as a repeat of the same shortcut.
        /// </summary>
        int lastIndex;
        /// <summary>
        /// Backing fields for the screen-scaled sizes. Each one is written only by
        /// InitWindowContextStyle, as its base number times the screen ratio, and is exposed
        /// through a property that raises PropertyChanged.
        /// </summary>
        private double measureValue1;
        private double measureValue2;
        private double measureValue3;
        private double measureValue5;
        private double measureValue6;
        private double measureValue8;
        private double measureValue10;
        private double measureValue11;
        private double measureValue20;
        private double measureValue23;
        private double measureValue80;
        private double measureValue21;
        private double measureValue32;
        private double measureValue45;
        private double measureValue254;
        private double measureValue242;
        private double measureOrFontSize11;
        private double fontSize12To8;
        private double fontSize13To10;
        private double measureOrFontSize14;
        private double fontSize15To12;
        private double measureOrFontSize16;
        private double fontSize18To15;
        private double fontSize19To15;
        private double fontSize22To18;
        private double fontSize24To21;
        private double fontSize60To40;
        private double lineHeight20;
        private double lineHeight30To25;
        private double lineHeight54;
        private double lineHeight72;
        private double widthValue190;
        private double widthValue300;
        private double widthValue30;
        private double widthValue330;
        private double popupItemHeight20To18;
        private double popupWidth400To300;
        private Thickness torritixUpatePromptTitleMargin;
        private Thickness torritixUpdatePromptButtonMargin;
        private Thickness torritixUpdatePromptGridMargin;
        #endregion

        #region Public Variables For Context Reosurces
        /// <summary>
        /// Always 1, so the hit-test rectangles built from ScaleXRatio and ScaleYRatio use the
        /// elements' ActualWidth and ActualHeight unchanged.
        /// </summary>
        public double ScaleXRatio
        {
            get { return 1; }
        }

        public double ScaleYRatio
        {
            get {
                return 1;
            }
        }
        #region Pixels
        /// <summary>
        /// Every scaled-size property below follows the same pattern: the setter stores the value
        /// and raises PropertyChanged with the property's exact name, so any binding to it picks up
        /// the new size.
        /// </summary>
        public double MeasureValue1
        {
            get
            {
                return measureValue1;
            }
            set
            {
                measureValue1 = value;
                OnPropertyChanged("MeasureValue1");
            }
        }
        public double MeasureValue2
        {
            get
            {
                return measureValue2;
            }
            set
            {
                measureValue2 = value;
                OnPropertyChanged("MeasureValue2");
            }
        }
        public double MeasureValue3
        {
            get
            {
                return measureValue3;
            }
            set
            {
                measureValue3 = value;
                OnPropertyChanged("MeasureValue3");
            }
        }
        public double MeasureValue6
        {
            get
            {
                return measureValue6;
            }
            set
            {
                measureValue6 = value;
                OnPropertyChanged("MeasureValue6");
            }
        }

        public double MeasureValue8
        {
            get
            {
                return measureValue8;
            }
            set
            {
                measureValue8 = value;
                OnPropertyChanged("MeasureValue8");
            }
        }

        public double MeasureValue10
        {
            get
            {
                return measureValue10;
            }
            set
            {
                measureValue10 = value;
                OnPropertyChanged("MeasureValue10");
            }
        }
        public double MeasureValue11
        {
            get
            {
                return measureValue11;
            }
            set
            {
                measureValue11 = value;
                OnPropertyChanged("MeasureValue11");
            }
        }
        public double MeasureValue20
        {
            get
            {
                return measureValue20;
            }
            set
            {
                measureValue20 = value;
                OnPropertyChanged("MeasureValue20");
            }
        }
        public double MeasureValue23
        {
            get
            {
                return measureValue23;
            }
            set
            {
                measureValue23 = value;
                OnPropertyChanged("MeasureValue23");
            }
        }
        public double MeasureValue80
        {
            get
            {
                return measureValue80;
            }
            set
            {
                measureValue80 = value;
                OnPropertyChanged("MeasureValue80");
            }
        }
        public double MeasureValue5
        {
            get
            {
                return measureValue5;
            }
            set {
                measureValue5 = value;
                OnPropertyChanged("MeasureValue5");
            }
        }
        public double MeasureValue21
        {
            get
            {
                return measureValue21;
            }
            set
            {
                measureValue21 = value;
                OnPropertyChanged("MeasureValue21");
            }
        }
        public double MeasureValue32
        {
            get
            {
                return measureValue32;
            }
            set
            {
                measureValue32 = value;
                OnPropertyChanged("MeasureValue32");
            }
        }

        public double MeasureValue45
        {
            get
            {
                return measureValue45;
            }
            set {
                measureValue45 = value;
                OnPropertyChanged("MeasureValue45");
            }
        }
        public double MeasureValue242
        {
            get
            {
                return measureValue242;
            }
            set
            {
                measureValue242 = value;
                OnPropertyChanged("MeasureValue242");
            }
        }
        public double MeasureValue254
        {
            get
            {
                return measureValue254;
            }
            set
            {
                measureValue254 = value;
                OnPropertyChanged("MeasureValue254");
            }
        }
        #endregion

        #region Fonts
        /// <summary>
        /// Font sizes and line heights use the same store-and-notify setter, and
        /// InitWindowContextStyle also derives them as the first number in the name times the
        /// screen ratio.
        /// </summary>
        public double MeasureOrFontSize11
        {
            get
            {
                return measureOrFontSize11;
            }
            set
            {
                measureOrFontSize11 = value;
                OnPropertyChanged("MeasureOrFontSize11");
            }
        }

        public double FontSize12To8
        {
            get
            {
                return fontSize12To8;
            }
            set
            {
                fontSize12To8 = value;
                OnPropertyChanged("FontSize12To8");
            }
        }
        public double FontSize13To10
        {
            get
            {
                return fontSize13To10;
            }
            set
            {
                fontSize13To10 = value;
                OnPropertyChanged("FontSize13To10");
            }
        }

        public double MeasureOrFontSize14
        {
            get
            {
                return measureOrFontSize14;
            }
            set
            {
                measureOrFontSize14 = value;
                OnPropertyChanged("MeasureOrFontSize14");
            }
        }
        public double FontSize15To12
        {
            get
            {
                return fontSize15To12;
            }
            set
            {
                fontSize15To12 = value;
                OnPropertyChanged("FontSize15To12");
            }
        }

        public double MeasureOrFontSize16
        {
            get
            {
                return measureOrFontSize16;
            }
            set
            {
                measureOrFontSize16 = value;
                OnPropertyChanged("MeasureOrFontSize16");
            }
        }
        public double FontSize18To15
        {
            get
            {
                return fontSize18To15;
            }
            set
            {
                fontSize18To15 = value;
                OnPropertyChanged("FontSize18To15");
            }
        }
        public double FontSize19To15
        {
            get
            {
                return fontSize19To15;
            }
            set
            {
                fontSize19To15 = value;
                OnPropertyChanged("FontSize19To15");
            }
        }
        public double FontSize22To18
        {
            get
            {
                return fontSize22To18;
            }
            set
            {
                fontSize22To18 = value;
                OnPropertyChanged("FontSize22To18");
            }
        }
        public double FontSize24To21
        {
            get
            {
                return fontSize24To21;
            }
            set
            {
                fontSize24To21 = value;
                OnPropertyChanged("FontSize24To21");
            }
        }
        public double FontSize60To40
        {
            get
            {
                return fontSize60To40;
            }
            set
            {
                fontSize60To40 = value;
                OnPropertyChanged("FontSize60To40");
            }
        }
        #endregion

        #region Heights
        public double LineHeight30To25
        {
            get
            {
                return lineHeight30To25;
            }
            set
            {
                lineHeight30To25 = value;
                OnPropertyChanged("LineHeight30To25");
            }
        }
        public double LineHeight54
        {
            get
            {
                return lineHeight54;
            }
            set
            {
                lineHeight54 = value;
                OnPropertyChanged("LineHeight54");
            }
        }
        public double LineHeight72
        {
            get
            {
                return lineHeight72;
            }
            set
            {
                lineHeight72 = value;
                OnPropertyChanged("LineHeight72");
            }
        }
        public double LineHeight20
        {
            get
            {
                return lineHeight20;
            }
            set
            {
                lineHeight20 = value;
                OnPropertyChanged("LineHeight20");
            }
        }
        #endregion

        #region Widths
        public double WidthValue30
        {
            get
            {
                return widthValue30;
            }
            set
            {
                widthValue30 = value;
                OnPropertyChanged("WidthValue30");
            }
        }
        public double WidthValue190
        {
            get
            {
                return widthValue190;
            }
            set
            {
                widthValue190 = value;
                OnPropertyChanged("WidthValue190");
            }
        }

        public double WidthValue300
        {
            get
            {
                return widthValue300;
            }
            set
            {
                widthValue300 = value;
                OnPropertyChanged("WidthValue300");
            }
        }

        public double WidthValue330
        {
            get
            {
                return widthValue330;
            }
            set
            {
                widthValue330 = value;
                OnPropertyChanged("WidthValue330");
            }
        }

        public double PopupItemHeight20To18
        {
            get
            {
                return popupItemHeight20To18;
            }
            set
            {
                popupItemHeight20To18 = value;
                OnPropertyChanged("PopupItemHeight20To18");
            }
        }

        public double PopupWidth400To300
        {
            get
            {
                return popupWidth400To300;
            }
            set
            {
                popupWidth400To300 = value;
                OnPropertyChanged("PopupWidth400To300");
            }
        }
        #endregion

        #region For Torritix Update
        /// <summary>
        /// Margins for the update prompt are Thickness values built from the same screen ratio, so
        /// they scale along with the fonts and sizes.
        /// </summary>
        public Thickness TorritixUpatePromptTitleMargin
        {
            get
            {
                return torritixUpatePromptTitleMargin;
            }
            set
            {
                torritixUpatePromptTitleMargin = value;
                OnPropertyChanged("TorritixUpatePromptTitleMargin");
            }
        }
        public Thickness TorritixUpdatePromptButtonMargin
        {
            get
            {
                return torritixUpdatePromptButtonMargin;
            }
            set
            {
                torritixUpdatePromptButtonMargin = value;
                OnPropertyChanged("TorritixUpdatePromptButtonMargin");
            }
        }
        public Thickness TorritixUpdatePromptGridMargin
        {
            get
            {
                return torritixUpdatePromptGridMargin;
            }
            set
            {
                torritixUpdatePromptGridMargin = value;
                OnPropertyChanged("TorritixUpdatePromptGridMargin");
            }
        }
        #endregion

        #endregion

        /// <summary>
        /// Command-line arguments. The constructor writes the field directly, so nothing runs until
        /// Loaded, whereas assigning the property later runs the argument action at once.
        /// </summary>
        private string[] inputargs;
        public string[] Inputargs
        {
            get
            {
                return inputargs;
            }
            // Setting the property both stores the arguments and applies them immediately, for
            // example to open an article named after the window is already shown.
            set
            {
                inputargs = value;
                DoActionWithInputParameters(inputargs);
            }
        }
        /// <summary>
        /// A single feedback control created with the window. It is reused every time the feedback
        /// page is shown and is disposed in Dispose(bool).
        /// </summary>
        private LearningCenterApp.Controls.FeedbackControl feedbackCtrl = new LearningCenterApp.Controls.FeedbackControl();

        public LearningCenterApp.Controls.FeedbackControl FeedbackCtrl
        {
            get
            {
                return feedbackCtrl;
            }
            set
            {
                feedbackCtrl = value;
            }
        }

        /// <summary>
        /// The parameterless form passes null arguments, so DoActionWithInputParameters does
        /// nothing for this window.
        /// </summary>
        public MainwindowReplacement()
            : this(null)
        {
        }


        /// <summary>
        /// The order of steps matters. DataContext is set before InitializeComponent so bindings
        /// resolve against the view model. InitWindowContextStyle must run before
        /// SetServiceCodeInfoWidth, which reads the scaled values and the named service code
        /// elements.
        /// </summary>
        public MainwindowReplacement(String[] args)
        {
            this.inputargs = args;
            // The view model's window commands are wired to this window's methods. The maximize
            // command toggles whichever window is passed to it between Normal and Maximized.
            ViewModels.MainWindowViewModel mainVm = new ViewModels.MainWindowViewModel();
            mainVm.MinimizeWindowCmd = new RelayCommand(MinimizeWindow);
            mainVm.ActivateMainWindowCmd = new RelayCommand(p=>
            {
                Activate();
            });

            mainVm.MaximizingCmd = new RelayCommand<Window>(w =>
            {
                if (w.WindowState == WindowState.Normal)
                {
                    w.WindowState = WindowState.Maximized;
                }
                else
                {
                    w.WindowState = WindowState.Normal;
                }
            });

            // Input hooks use the Preview (tunnelling) events, so outside-click handling runs
            // before any child control can handle or swallow the press.
            mainVm.PropertyChanged += ViewModelPropertyChanged;
            this.PreviewMouseDown += OnPreviewMouseDown;
            this.PreviewKeyDown += OnPreviewKeyDown;
            this.PreviewTouchDown += OnPreviewTouchDown;
            this.Closed += MainwindowReplacement_Closed;
            this.Deactivated += MainwindowReplacement_Deactivated;
            this.DataContext = mainVm;
            this.InitializeComponent();
            // A second launch finds this window by its title (App.Main, FindWindow).
            this.Title = Properties.Resources.Lbl_MainWindowTitle;
            InitWindowContextStyle();
            SetServiceCodeInfoWidth();
            this.Loaded += MainwindowReplacement_Loaded;
            // Search selections are forwarded to the view model as a category and article title
            // pair. If the search control's DataContext is not a SearchViewModel, no handler is
            // attached and picking a search result opens nothing here.
            LearningCenterApp.ViewModels.SearchViewModel svm = this.searchControl.DataContext as LearningCenterApp.ViewModels.SearchViewModel;
            if (svm != null)
            {
                svm.OnSearchArticleEventHandler += (sender, e) =>
                    {
                        mainVm.ShowFeaturedArticle(e.CategoryTitle,e.ArticleTitle);
                    };
            }
        }

        /// <summary>
        /// Fits the service code row into the scaled row width. The label gets its measured text
        /// width plus padding, the info button gets the 14-unit scaled size, and the value text
        /// gets whatever width remains.
        /// </summary>
        public void SetServiceCodeInfoWidth()
        {
            // This ratio is taken from the screen width only, without the portrait check used in
            // InitWindowContextStyle. For example, a width of 1366 gives 1366 / 1366 × 0.9 = 0.9.
            double ratio = SystemParameters.PrimaryScreenWidth/1366*0.9;
            // HelpMessage.GetTextWidth measures the label text at the scaled 12-unit font size.
            // With a ratio of 0.9, 4.5 is then added as padding.
            double labelWidth = HelpMessage.GetTextWidth(ServiceCodeLable.Text, FontSize12To8, "Museo Sans for Torritix") + 5 * ratio;
            ServiceCodeLable.Width = labelWidth;
            // Worked example with ratio 0.9: 217.8 − 4.5 − labelWidth − 12.6. A label 64.5 wide
            // therefore leaves the value text a maximum width of 136.2. A very long label can make
            // this number zero or negative.
            double valueMaxWidth = MeasureValue242 - MeasureValue5 - labelWidth - MeasureOrFontSize14;
            ServiceCodeInfoButton.Width = MeasureOrFontSize14;
            ServiceCodeValue.MaxWidth = valueMaxWidth;

            LearningCenterApp.Utils.Log.LogManager.Logger.Debug("Service Code lable width is:" + ServiceCodeLable.Width);
            LearningCenterApp.Utils.Log.LogManager.Logger.Debug("Service code Info button width is:" + MeasureOrFontSize14);
            LearningCenterApp.Utils.Log.LogManager.Logger.Debug("Service code stack panel width is:" + MeasureValue242);
            LearningCenterApp.Utils.Log.LogManager.Logger.Debug("Service code value width is:" + valueMaxWidth);
        }

        /// <summary>
        /// Derives every scaled size from one ratio so the whole layout grows or shrinks evenly
        /// with the screen.
        /// </summary>
        public void InitWindowContextStyle()
        {
            // The ratio uses the longer side of the primary screen. A 1920×1080 screen gives 1920
            // / 1366 × 0.9 ≈ 1.265, and a 1080×1920 portrait screen gives the same value through
            // the height branch.
            double ratio = SystemParameters.PrimaryScreenWidth / 1366 * 0.9;
            if (SystemParameters.PrimaryScreenWidth < SystemParameters.PrimaryScreenHeight)
            {
                ratio = SystemParameters.PrimaryScreenHeight / 1366 * 0.9;
            }
            // Each value is its base number times the ratio. For example, at a ratio of 1.265,
            // MeasureValue10 becomes about 12.65 and FontSize12To8 becomes about 15.18.
            MeasureValue1 = 1 * ratio;
            MeasureValue2 = 2 * ratio;
            MeasureValue3 = 3 * ratio;
            MeasureValue5 = 5 * ratio;
            MeasureValue6 = 6 * ratio;
            MeasureValue8 = 8 * ratio;
            MeasureValue10 = 10 * ratio;
            MeasureValue11 = 11 * ratio;
            MeasureValue20 = 20 * ratio;
            MeasureValue80 = 80 * ratio;
            MeasureValue21 = 21 * ratio;
            MeasureValue23 = 23 * ratio;
            MeasureValue32 = 32 * ratio;
            MeasureValue45 = 45 * ratio;
            MeasureValue254 = 254 * ratio;
            MeasureValue242 = 242 * ratio;
            MeasureOrFontSize11 = 11 * ratio;
            FontSize12To8 = 12 * ratio;
            FontSize13To10 = 13 * ratio;
            MeasureOrFontSize14 = 14 * ratio;
            FontSize15To12 = 15 * ratio;
            MeasureOrFontSize16 = 16 * ratio;
            FontSize18To15 = 18 * ratio;
            FontSize19To15 = 19 * ratio;
            FontSize22To18 = 22 * ratio;
            FontSize24To21 = 24 * ratio;
            FontSize60To40 = 60 * ratio;
            LineHeight20 = 20 * ratio;
            LineHeight30To25 = 30 * ratio;
            LineHeight54 = 54 * ratio;
            LineHeight72 = 72 * ratio;
            WidthValue30 = 30 * ratio;
            WidthValue190 = 190 * ratio;
            // The base number here is 289, not the number in the property's name.
            WidthValue300 = 289 * ratio;
            WidthValue330 = 330 * ratio;
            PopupItemHeight20To18 = 20 * ratio;
            PopupWidth400To300 = 400 * ratio;
            // Thickness takes its values in left, top, right, bottom order. The grid margin is
            // negative on both sides so that grid extends past its container by 15 scaled units.
            TorritixUpatePromptTitleMargin = new Thickness(0, 15 * ratio, 0, 12 * ratio);
            TorritixUpdatePromptButtonMargin = new Thickness(0, 20 * ratio, 0, 20 * ratio);
            TorritixUpdatePromptGridMargin = new Thickness(-15 * ratio, 0, -15 * ratio, 0);
        }

        /// <summary>
        /// Raises PropertyChanged only when there is at least one subscriber. Callers must pass the
        /// exact property name for bindings to refresh.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {

                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Recognises the form "/content &lt;id&gt;" or "/c &lt;id&gt;". For example, the arguments
        /// {"/c", "abc"} call ShowFeaturedArticle("abc"). A lone "/c", any other first argument, or
        /// a blank id does nothing.
        /// </summary>
        public void DoActionWithInputParameters(String[] args)
        {
            if (args != null && args.Length > 1)
            {
                string cmd = args[0].ToLower();
                if (cmd == "/content" || cmd == "/c")
                {
                    string id = args[1];
                    if (!string.IsNullOrWhiteSpace(id))
                    {
                        // mainWindow is this window's own x:Name, so this reads the same view
                        // model that the constructor assigned as DataContext.
                        ViewModels.MainWindowViewModel viewModel = this.mainWindow.DataContext as LearningCenterApp.ViewModels.MainWindowViewModel;
                        if (viewModel != null)
                        {
                            viewModel.ShowFeaturedArticle(id);
                        }                                       
                    }
                }
            }
        }

        /// <summary>
        /// Standard dispose pattern. The only resource released is the feedback control, and
        /// finalization is suppressed after that.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The feedback control is disposed only when called from Dispose(), not during
        /// finalization.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                feedbackCtrl.Dispose(); 
            }
        }

        /// <summary>
        /// Once the native window handle exists, the window procedure hook from NativeMethods is
        /// attached to it. Tryblock logs any exception instead of letting it escape.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            Tryblock.Run(() =>
            {
                HwndSource source = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
                source.AddHook(LearningCenterApp.Utils.NativeMethods.WindowProc);

                base.OnSourceInitialized(e);
            }, LogManager.Logger, (ex) =>
            {
                LogManager.Logger.Error("OnSourceInitialized:{0}", ex.Message);
            });

        }

        /// <summary>
        /// A left-button press that no child control handles lets the user drag the window from
        /// anywhere on it.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            Tryblock.Run(() =>
            {
                base.OnMouseLeftButtonDown(e);
                // DragMove throws when the left button is no longer pressed by the time it runs.
                // Tryblock catches that exception and logs it.
                this.DragMove();
            }, LogManager.Logger, (ex) =>
            {
                LogManager.Logger.Error("OnMouseLeftButtonDown:{0}", ex.Message);
            });
        }

        /// <summary>
        /// Only CurrentContentType changes matter here. The feedback slot is cleared on every
        /// change, and it is refilled only when the new content type is the feedback page.
        /// </summary>
        private void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CurrentContentType")
            {
                LearningCenterApp.ViewModels.MainWindowViewModel viewModel = this.DataContext as LearningCenterApp.ViewModels.MainWindowViewModel;
                if (viewModel == null) return;
                // Removing the control whenever the page changes means the shared feedbackCtrl is
                // never left showing while another page is active.
                if (this.FeedbackpageContainer.Content != null)
                {
                    this.FeedbackpageContainer.Content = null;
                }
                var contentType = viewModel.CurrentContentType;
                // The browser is initialised again on each visit to the feedback page, before the
                // control is given the view model's FeedbackPage data and placed in the container.
                if (contentType == LearningCenterApp.ViewModels.HomePageContentEnum.FeedbackPage)
                {
                    feedbackCtrl.InitWebbrowser();
                    feedbackCtrl.DataContext = viewModel.FeedbackPage;
                    this.FeedbackpageContainer.Content = feedbackCtrl;
                }
            }
        }

        /// <summary>
        /// A WPF Popup is its own top-level window, so the search suggestions are closed whenever
        /// this window loses activation to stop them floating over other apps.
        /// </summary>
        void MainwindowReplacement_Deactivated(object sender, EventArgs e)
        {
            LearningCenterApp.ViewModels.SearchViewModel svm = this.searchControl.DataContext as LearningCenterApp.ViewModels.SearchViewModel;
            if (svm != null && svm.PopupIsOpen)
            {
                svm.PopupIsOpen = false;
            }
        }

        /// <summary>
        /// On close, the article content control and the main view model are disposed. feedbackCtrl
        /// is released only through Dispose.
        /// </summary>
        void MainwindowReplacement_Closed(object sender, EventArgs e)
        {
            this.contentManagementControl.Dispose();
            if (this.DataContext != null && this.DataContext is LearningCenterApp.ViewModels.MainWindowViewModel)
            {
                ((LearningCenterApp.ViewModels.MainWindowViewModel)this.DataContext).Dispose();
            }
            LogManager.Logger.Debug("CarouselTimer got stopped at {0}", DateTime.Now.ToLongTimeString());

        }


        

        #region window Event
        /// <summary>
        /// Touch follows the same outside-press rules as the mouse, for the navigation panel and
        /// the popup. It does not check the search box focus, which only OnPreviewMouseDown does.
        /// </summary>
        private void OnPreviewTouchDown(object sender, TouchEventArgs e)
        {
            this.MouseDownOnPanel(e.GetTouchPoint(this).Position);
            LearningCenterApp.ViewModels.SearchViewModel svm = this.searchControl.DataContext as LearningCenterApp.ViewModels.SearchViewModel;
            if (svm != null && svm.PopupIsOpen)
            {
                this.MouseOrTouchOnPopup(e.GetTouchPoint(this).Position);
            }
        }

        /// <summary>
        /// Filters keys before any child sees them. The three flags are looked up by name inside
        /// the search control and stay false when its DataContext is not a SearchViewModel.
        /// </summary>
        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            bool focusInSearchBox = false, focusInPopup = false, focusCanMove = false;
            LearningCenterApp.ViewModels.SearchViewModel svm = this.searchControl.DataContext as LearningCenterApp.ViewModels.SearchViewModel;
            if (svm != null)
            {
                TextBox tb = this.searchControl.FindName("textSearch") as TextBox;
                if (tb != null)
                {
                    focusInSearchBox = tb.IsFocused;
                }
                ListBox lb = this.searchControl.FindName("contentItems") as ListBox;
                if (lb != null)
                {
                    focusInPopup = svm.PopupIsOpen && lb.IsFocused;
                    focusCanMove = svm.PopupIsOpen && lb.SelectedItems.Count > 0;
                }
            }

            // Tab is always swallowed, so keyboard focus never moves between controls by Tab
            // anywhere in the window.
            if (e.Key == Key.Tab)
            {
                e.Handled = true;
                return;
            }

            // Arrow keys reach the window only while the search box has focus, the open suggestion
            // list has focus, or the open list has a selected item.
            if (!focusInSearchBox && !focusInPopup && !focusCanMove)
            {
                if (e.Key == Key.Down || e.Key == Key.Up || e.Key == Key.Left || e.Key == Key.Right)
                {
                    e.Handled = true; return;
                }
            }

            // Ctrl+Up and Ctrl+Down are blocked even inside the search box and the suggestion
            // list.
            if (e.Key == Key.Down || e.Key == Key.Up)
            {
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    e.Handled = true; return;
                }
            }
        }

        /// <summary>
        /// Logs the screen and window sizes for diagnosis, keeps the window from opening above the
        /// top of the screen, and then applies the command-line arguments.
        /// </summary>
        void MainwindowReplacement_Loaded(object sender, RoutedEventArgs e)
        {
            Tryblock.Run(() =>
            {
                double WorkAreaWidth = SystemParameters.WorkArea.Width;
                double WorkAreaHeight = SystemParameters.WorkArea.Height;
                LogManager.Logger.Debug("SystemParameters: " + WorkAreaHeight + " " + WorkAreaWidth);
                LogManager.Logger.Debug("PrimaryScreen: " + SystemParameters.PrimaryScreenHeight + " " + SystemParameters.PrimaryScreenWidth);
                LogManager.Logger.Debug(Utils.Utils.DpiFactor.ToString());
                LogManager.Logger.Debug(" before mainwindow: " + this.Height + " " + this.Width);
                if (this.Top < 0)
                {
                    this.Top = 0;
                }

                // This runs at Loaded rather than in the constructor, so the view model and named
                // elements already exist when the article is opened.
                DoActionWithInputParameters(inputargs);
            }, LogManager.Logger, (ex) =>
            {
                LogManager.Logger.Debug("MainwindowReplacement_Loaded exception: " + ex.Message);
            });
        }

        /// <summary>
        /// Checks in this order: the navigation panel, the search box focus, and then the
        /// suggestion popup if it is open. Each check acts only when the press falls outside its
        /// own area.
        /// </summary>
        void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            Tryblock.Run(() =>
            {
                this.MouseDownOnPanel(e.GetPosition(this));
                this.MouseDownOnSearchBox(e.GetPosition(this));
                LearningCenterApp.ViewModels.SearchViewModel svm = this.searchControl.DataContext as LearningCenterApp.ViewModels.SearchViewModel;
                if (svm != null && svm.PopupIsOpen)
                {
                    this.MouseOrTouchOnPopup(e.GetPosition(this));
                }
            }, LogManager.Logger, (ex) =>
            {
                LogManager.Logger.Error("OnPreviewMouseDown:{0}", ex.Message);
            });
        }

        /// <summary>
        /// Closes the search popup when the point lies outside the area directly below the search
        /// control. That area starts at the control's left edge and has the size of the popup's
        /// border.
        /// </summary>
        public void MouseOrTouchOnPopup(Point p)
        {
            double sx = this.ScaleXRatio;
            double sy = this.ScaleYRatio;
            Popup popup;
            // Worked example: with the search control at (500, 10), a height of 40 and a border of
            // 400×200, the kept area spans x 500 to 900 and y 50 to 250. A press at (600, 100)
            // keeps the popup open, and one at (600, 300) closes it. A press on the search control
            // itself lies above this area and also closes it.
            Point leftTop = searchControl.TransformToAncestor(this).Transform(new Point(0, 0));
            double h = searchControl.ActualHeight * sy;
            popup = this.searchControl.FindName("popupContent") as Popup;
            if (popup != null)
            {
                Border border = popup.FindName("border") as Border;
                if (border != null)
                {
                    Rect outArea = new Rect(leftTop.X, leftTop.Y + h, border.ActualWidth * sx, border.ActualHeight * sy);
                    if (!outArea.Contains(p))
                    {
                        popup.IsOpen = false;
                    }
                }
            }
        }

        /// <summary>
        /// Slides the navigation panel back in when a press lands outside the left panel and the
        /// navigation panel together, but only while the panel is shown.
        /// </summary>
        private void MouseDownOnPanel(Point p)
        {
            double sx = this.ScaleXRatio;
            double sy = this.ScaleYRatio;

            Point leftTop;
            leftTop = this.LeftPanelGrid.TransformToAncestor(this).Transform(new Point(0, 0));
            // The rectangle starts at the left panel and is widened by the navigation panel's
            // width, which treats the two as sitting side by side. For example, a left panel at
            // (0, 60) sized 250×600 with a 300-wide navigation panel covers x 0 to 550 and y 60 to
            // 660.
            Rect outArea = new Rect(leftTop.X, leftTop.Y, this.LeftPanelGrid.ActualWidth * sx + this.NavigationPanel.ActualWidth * sx, this.LeftPanelGrid.ActualHeight * sy);
            if (!outArea.Contains(p))
            {
                // PanelVisibility is a static flag on the panel control class, not on this
                // instance. BeginSlideIn is reached through the IPanelAnimationService interface.
                if (LearningCenterApp.Controls.LeftNavItemContentPanelCotrol.PanelVisibility)
                    ((LearningCenterApp.Controls.IPanelAnimationService)this.NavigationPanel).BeginSlideIn();
            }
        }

        /// <summary>
        /// A press anywhere outside the search control's main grid takes focus away from the search
        /// text box, through the search view model.
        /// </summary>
        private void MouseDownOnSearchBox(Point p)
        {
            double sx = this.ScaleXRatio;
            double sy = this.ScaleYRatio;

            Point leftTop;
            leftTop = this.searchControl.mainGrid.TransformToAncestor(this).Transform(new Point(0, 0));
            Rect outArea = new Rect(leftTop.X, leftTop.Y, this.searchControl.mainGrid.ActualWidth * sx, this.searchControl.mainGrid.ActualHeight * sy);
            if (!outArea.Contains(p))
            {
                if (this.searchControl.textSearch.IsFocused)
                {
                    (this.searchControl.DataContext as LearningCenterApp.ViewModels.SearchViewModel).RemoveFocusFromSearchBox();
                }
            }
        }
        #endregion

        #region WindowMenuClicked
        /// <summary>
        /// Telemetry is recorded before closing, and a telemetry failure is only logged.
        /// </summary>
        private void CloseCmd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                TelemetryHelper.AddTelemetry(Properties.Resources.CloseAppEvent, "", Enum.AppTelemetryEventObjEnum.ApplicationExitedObj);
            }
            catch (Exception ex)
            {
                LogManager.Logger.Error("CloseCmd_Executed:{0}", ex.Message);
                LogManager.Logger.Debug("CloseCmd_Executed exception, stack Trace: " + ex.StackTrace);
            }
            finally
            {
                // Close sits in finally, so the window closes whether or not the telemetry call
                // succeeded.
                Close();
            }
        }

        /// <summary>
        /// Backs the view model's MinimizeWindowCmd. The command parameter is ignored.
        /// </summary>
        private void MinimizeWindow(object context)
        {
            this.WindowState = System.Windows.WindowState.Minimized;
        }

        #endregion

        #region Left Panel Event
        /// <summary>
        /// Turns a horizontal swipe on the carousel image into one slide move. Both carousel
        /// buttons use the same logic.
        /// </summary>
        private void CarouselImageButton_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            // Deltas from the inertia phase after the finger lifts are ignored, so only an actual
            // drag moves the carousel.
            if (!e.IsInertial)
            {
                // The threshold applies to this single delta, not to the total drag. A delta of
                // +14 moves the carousel, a delta of 6 does nothing, and the next delta is again
                // compared on its own.
                if (Math.Abs(e.DeltaManipulation.Translation.X) >= 10)
                {
                    ViewModels.CarouselViewModel vm = (this.DataContext as ViewModels.MainWindowViewModel).CarouselCurrentArticles;
                    // The carousel's automatic timer is turned off as soon as the user swipes, and
                    // nothing in this file turns it back on.
                    vm.CarouselTimer.IsEnabled = false;
                    // A rightward swipe (positive X) calls RunAnimation(false), and a leftward
                    // swipe calls RunAnimation(true).
                    if (e.DeltaManipulation.Translation.X > 0)
                    {
                        vm.RunAnimation(false);
                    }
                    else
                    {
                        vm.RunAnimation(true);
                    }
                    // Completing the manipulation ends the gesture, so one swipe produces at most
                    // one slide move.
                    e.Complete();

                }
            }
        }

        /// <summary>
        /// Same swipe handling as CarouselImageButton_ManipulationDelta, for the second carousel
        /// button.
        /// </summary>
        private void CarouselImageButtonTwo_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            if (!e.IsInertial)
            {
                if (Math.Abs(e.DeltaManipulation.Translation.X) >= 10)
                {
                    ViewModels.CarouselViewModel vm = (this.DataContext as ViewModels.MainWindowViewModel).CarouselCurrentArticles;
                    vm.CarouselTimer.IsEnabled = false;
                    if (e.DeltaManipulation.Translation.X > 0)
                    {
                        vm.RunAnimation(false);
                    }
                    else
                    {
                        vm.RunAnimation(true);
                    }
                    e.Complete();

                }
            }
        }

        /// <summary>
        /// Treats a touch as a tap, and runs the image press command, when the finger moved less
        /// than 10 units horizontally. For example, touching down at X=120 and lifting at X=126
        /// counts as a tap, while lifting at X=150 does not.
        /// </summary>
        private void CarouselImageButton_TouchUp(object sender, TouchEventArgs e)
        {
            pointTouchUp = e.GetTouchPoint(CarouselImageButton).Position;
            // Only X is compared, so a mostly vertical drag still counts as a tap.
            if (Math.Abs(pointTouchUp.X - pointTouchDown.X) < 10)
            {
                ViewModels.CarouselViewModel vm = (this.DataContext as ViewModels.MainWindowViewModel).CarouselCurrentArticles;
                if (vm != null)
                {
                        vm.PressImageCmd.Execute(null);
                    
                }
            }
        }

        private void CarouselImageButtonTwo_TouchUp(object sender, TouchEventArgs e)
        {
            pointTouchUp = e.GetTouchPoint(CarouselImageButtonTwo).Position;
            if (Math.Abs(pointTouchUp.X - pointTouchDown.X) < 10)
            {
                ViewModels.CarouselViewModel vm = (this.DataContext as ViewModels.MainWindowViewModel).CarouselCurrentArticles;
                if (vm != null)
                {
                        vm.PressImageCmd.Execute(null);
                }
            }
        }

        /// <summary>
        /// Records where the touch began, relative to this button, for the tap test in the matching
        /// TouchUp handler.
        /// </summary>
        private void CarouselImageButton_TouchDown(object sender, TouchEventArgs e)
        {
            pointTouchDown = e.GetTouchPoint(CarouselImageButton).Position;
        }

        private void CarouselImageButtonTwo_TouchDown(object sender, TouchEventArgs e)
        {
            pointTouchDown = e.GetTouchPoint(CarouselImageButtonTwo).Position;
        }

        /// <summary>
        /// Runs the shortcut that matches the selected row. This relies on the list box items being
        /// in the same order as the view model's PanelShortcuts.
        /// </summary>
        private void ShortcutListbox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox list = sender as ListBox;

            if (null == list)
            {
                return;
            }
            int index = list.SelectedIndex;
            // An index of -1 means the selection was cleared. It is ignored and lastIndex is left
            // unchanged.
            if (index != -1)
            {
                ViewModels.MainWindowViewModel vm = this.DataContext as ViewModels.MainWindowViewModel;         
                    // When the same index as last time is picked again, which can happen after a
                    // clear, the navigation panel's data is reset before the shortcut command
                    // runs.
                    if (lastIndex == index)
                    {
                        LearningCenterApp.Controls.LeftNavItemContentPanelCotrol panel = this.FindName("NavigationPanel") as LearningCenterApp.Controls.LeftNavItemContentPanelCotrol;
                        if (panel != null)
                        {
                            panel.NavPanelDataContext = null;
                        }
                    }
                
                if (vm != null && vm.PanelShortcuts != null)
                {
                    // The shortcuts are copied into a list so the command can be looked up by
                    // position. An index beyond the shortcut count would throw here.
                    vm.PanelShortcuts.ToList()[index].ShortcutCmd.Execute(null);
                }
                // The index is remembered so the next selection can be compared with it.
                lastIndex = index;
             }
        }



        #endregion
    }

}
