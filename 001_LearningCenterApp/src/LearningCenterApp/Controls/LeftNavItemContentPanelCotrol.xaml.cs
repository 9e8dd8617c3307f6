/*
 * Drives a side panel that slides in from the left to show a view model's content and slides back
 * when closed. Assigning NavPanelDataContext either slides a hidden panel out with the new
 * content, or, when the panel is already open, fades the old content off, swaps DataContext and
 * fades the new content in. The open state is a static flag shared by every instance of the
 * control. When the control loads, a two-second one-shot timer can open a default warranty panel,
 * and a saved counter stops these automatic openings after two.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using LearningCenterApp.Controller;
using LearningCenterApp.Interfaces;
using LearningCenterApp.ViewModels;

namespace LearningCenterApp.Controls
{
    public partial class LeftNavItemContentPanelCotrol : UserControl, IPanelAnimationService
    {
        /// <summary>
        /// All panel transitions start from the change callback. A null value returns early, so
        /// clearing this property neither closes the panel nor changes the content already shown.
        /// </summary>
        public static readonly DependencyProperty NavPanelDataContextProperty = DependencyProperty.Register("NavPanelDataContext", typeof(LeftNavItemContentViewModel), typeof(LeftNavItemContentPanelCotrol), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(DataContextPropertyChangedCallback)));

        /// <summary>
        /// Content opened automatically during the first visits. It is read only by the Loaded
        /// handler and the blink timer.
        /// </summary>
        public static readonly DependencyProperty DefaultNavPanelDataProperty = DependencyProperty.Register("DefaultNavPanelData", typeof(LeftNavItemContentViewModel), typeof(LeftNavItemContentPanelCotrol), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));
        /// <summary>
        /// These keys must match the Storyboard x:Key values in the XAML resources. FindResource in
        /// Init throws if a key is missing.
        /// </summary>
        private const String SlideOutStKey = "ShowNavItemPanelStoryBoard";
        private const String SlideInStKey = "HideNavItemPanelStoryBoard";
        private const String FadeOffStKey = "FadeOffStoryboard";
        private const String FadeInStKey = "FadeInStoryboard";

        private static object panelDateChangedLock = new object();
        /// <summary>
        /// Static, so it is shared by every panel instance. It becomes true when a slide-out starts
        /// and false when a slide-in starts, not when either animation finishes.
        /// </summary>
        private static bool panelVisibility = false;

        private DispatcherTimer firstTimeBlinkTimer;
        private Storyboard slideOutStoryBoard;
        private Storyboard slideInStoryBoard;

        private Storyboard fadeInStoryBoard;
        private Storyboard fadeOffStoryBoard;
        /// <summary>
        /// Per instance, so the blink runs at most once for each control.
        /// </summary>
        private bool isRegisterPanelBlinked = false;

        #region Properties Definition

        public static bool PanelVisibility
        {
            get { return LeftNavItemContentPanelCotrol.panelVisibility; }
            set { LeftNavItemContentPanelCotrol.panelVisibility = value; }
        }

        public LeftNavItemContentViewModel NavPanelDataContext
        {
            get
            {
                return GetValue(NavPanelDataContextProperty) as LeftNavItemContentViewModel;
            }
            set
            {
                // Only code that assigns through this wrapper fades off here. Bindings call
                // SetValue directly and reach only the callback, which fades off again if the
                // panel is open.
                OnDataContextChanging();
                SetValue(NavPanelDataContextProperty, value);
            }
        }

        public LeftNavItemContentViewModel DefaultNavPanelData
        {
            get
            {
                return GetValue(DefaultNavPanelDataProperty) as LeftNavItemContentViewModel;
            }
            set
            {
                SetValue(DefaultNavPanelDataProperty, value);
            }
        }

        #endregion

        public LeftNavItemContentPanelCotrol()
        {
            InitializeComponent();
            this.Init();
        }

        #region Interface Implementation

        /// <summary>
        /// Lets other code open or close the panel without knowing the concrete control type.
        /// </summary>
        void IPanelAnimationService.BeginSlideOut()
        {
            this.SlideOut();
        }

        void IPanelAnimationService.BeginSlideIn()
        {
            this.SlideIn();
        }

        #endregion

        #region Static Methods
        private static void DataContextPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            lock (LeftNavItemContentPanelCotrol.panelDateChangedLock)
            {
                if (e.NewValue == null) return;

                LeftNavItemContentPanelCotrol panelControl = d as LeftNavItemContentPanelCotrol;
                if (panelControl != null)
                {
                    // Panel already open: the fade-off's Completed handler swaps the content and
                    // fades it back in.
                    if (LeftNavItemContentPanelCotrol.PanelVisibility)
                    {
                        panelControl.OnDataContextChanging();
                    }
                    else
                    {
                        // Panel closed: the content is set before the slide starts, so the panel
                        // arrives already filled.
                        panelControl.UpdateContent();
                        panelControl.SlideOut();
                    }
                }
            }
        }
        #endregion

        #region Methods

        //init the pannel object
        private void Init()
        {
            slideInStoryBoard = this.FindResource(SlideInStKey) as Storyboard;
            slideOutStoryBoard = this.FindResource(SlideOutStKey) as Storyboard;

            if (null != slideOutStoryBoard)
            {
                slideOutStoryBoard.Completed += new EventHandler(SlideOutStoryBoard_Completed);
            }

            if (null != slideInStoryBoard)
            {
                slideInStoryBoard.Completed += new EventHandler(SlideInStoryBoard_Completed);
            }

            fadeOffStoryBoard = this.FindResource(FadeOffStKey) as Storyboard;
            if (null != fadeOffStoryBoard)
            {
                fadeOffStoryBoard.Completed += new EventHandler(FadeOffSt_Completed);
            }

            fadeInStoryBoard = this.FindResource(FadeInStKey) as Storyboard;
            if (null != fadeInStoryBoard)
            {
                fadeInStoryBoard.Completed += new EventHandler(FadeInStoryBoard_Completed);
            }

            // Stays off until the Loaded handler enables it, then fires once after 2 seconds.
            this.firstTimeBlinkTimer = new DispatcherTimer();
            this.firstTimeBlinkTimer.IsEnabled = false;
            this.firstTimeBlinkTimer.Interval = TimeSpan.FromSeconds(2);
            this.firstTimeBlinkTimer.Tick += new EventHandler(FirstTimeBlinkTimer_Tick);
            this.Loaded += new RoutedEventHandler(this.LeftNavItemContentPanelCotrol_Loaded);
        }

        private void SlideInStoryBoard_Completed(object sender, EventArgs e)
        {
            // Hidden only after the 0.3 s slide-in finishes, so the panel can be seen sliding
            // away.
            if (this.Visibility == Visibility.Visible)
                this.Visibility = Visibility.Hidden;
        }

        private void SlideOut()
        {
            // Set before the animation starts, so content that arrives during the 0.3 s slide
            // takes the fade path.
            PanelVisibility = true;

            if (Visibility != Visibility.Visible)
                Visibility = Visibility.Visible;

            slideOutStoryBoard.Begin();
        }

        private void SlideIn()
        {
            PanelVisibility = false;

            slideInStoryBoard.Begin();

            // Runs right after the close animation starts, without waiting for it to finish.
            if (NavPanelDataContext != null && NavPanelDataContext.PanelClosingCmd != null)
            {
                NavPanelDataContext.PanelClosingCmd.Execute(null);
            }
        }

        private void OnDataContextChanging()
        {
            fadeOffStoryBoard.Begin();
        }

        private void UpdateContent()
        {
            // The XAML ContentControl binds to DataContext with {Binding}, so this assignment is
            // what changes the visible content.
            this.DataContext = NavPanelDataContext;

        }

        private void HideNavItemPanelSt_Completed(object sender, EventArgs e)
        {
            NavPanelDataContext = null;

        }

        private void FadeOffSt_Completed(object sender, EventArgs e)
        {
            // Runs after the 0.2 s fade-off, so the swap happens while the content is invisible.
            // The fade-in then brings the opacity back to 1.
            UpdateContent();

            fadeInStoryBoard.Begin();
        }

        private void SlideOutStoryBoard_Completed(object sender, EventArgs e)
        {
            // Counting applies only when the opened content is a warranty panel that still shows
            // its registration controls.
            WarrantyPanelViewModel warrantyPanelViewModel = this.NavPanelDataContext as WarrantyPanelViewModel;
            if (null != warrantyPanelViewModel && warrantyPanelViewModel.RegisterControlsVisibility == Visibility.Visible)
            {
                int timesOpened = CacheDataController.GetInstance().CacheData.WarrantyPanelAutoOpenedTimes;
                // The counter is capped: 0 becomes 1, 1 becomes 2, and at 2 nothing changes. At 2
                // the Loaded check also fails, so auto-opening stops.
                if (timesOpened < 2)
                {
                    CacheDataController.GetInstance().CacheData.WarrantyPanelAutoOpenedTimes = ++timesOpened;
                    CacheDataController.GetInstance().SaveCacheData();
                }

                // Sets IsBlinkEnabled and clears it again in the same step, at most once per
                // instance.
                if (!this.isRegisterPanelBlinked)
                {
                    warrantyPanelViewModel.IsBlinkEnabled = true;
                    this.isRegisterPanelBlinked = true;
                    warrantyPanelViewModel.IsBlinkEnabled = false;
                }
            }
        }

        private void FadeInStoryBoard_Completed(object sender, EventArgs e)
        {
        }
        #endregion

        #region Event Handlers
        private void LeftNavItemContentPanelCotrol_Loaded(object sender, RoutedEventArgs e)
        {
            // A count below 2 and a warranty default that still shows its registration controls
            // arm the timer. Its Tick then opens the panel through NavPanelDataContext.
            if (CacheDataController.GetInstance().CacheData.WarrantyPanelAutoOpenedTimes < 2 && this.DefaultNavPanelData != null)
            {
                WarrantyPanelViewModel warrantyPanelViewModel = this.DefaultNavPanelData as WarrantyPanelViewModel;
                if (warrantyPanelViewModel != null && warrantyPanelViewModel.RegisterControlsVisibility == Visibility.Visible)
                {
                    this.firstTimeBlinkTimer.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Prepare data and show the panel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FirstTimeBlinkTimer_Tick(object sender, EventArgs e)
        {
            // Disabled first, so the timer acts only once.
            this.firstTimeBlinkTimer.IsEnabled = false;

            // Content the user already opened wins. Otherwise the default goes through the setter
            // and the change callback, which slides the panel out.
            if (this.NavPanelDataContext == null)
            {
                this.NavPanelDataContext = this.DefaultNavPanelData;
            }
        }

        /// <summary>
        /// Hide pannel on close button click 
        /// </summary>
        private void Close_NavItemPanel(object sender, RoutedEventArgs e)
        {
            // Handler for the XAML "X" button.
            SlideIn();
        }


        #endregion
    }
}
