/*
 * A topmost tooltip window whose XAML binds to its own properties, including sizes, a margin and a
 * maximum height for the scroll viewer. Position makes exactly one of OrientationTop and
 * OrientationRight Visible, so the view can show the layout that matches. When the window loses
 * activation, the close handler starts a 0.15-second DispatcherTimer, and the tick stops the timer
 * and closes the window.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using System.Windows.Interop;
using LearningCenterApp.Utils;

namespace LearningCenterApp.Controls
{
    /// <summary>
    /// TooltipWindow.xaml 的交互逻辑
    /// </summary>
    public partial class TooltipWindow : Window
    {
        DispatcherTimer tm = new DispatcherTimer();

        public TooltipWindow()
        {
            InitializeComponent();

            Deactivated += OnDeactivated;

            this.DataContext = this;
            Topmost = true;
        }

        public string TooltipTitle { get; set; }

        public string TooltipContent { get; set; }

        public double WindowHeight { get; set; }

        public double WindowWidth { get; set; }

        public double TextFieldHeight { get; set; }

		public double BorderHeight { get; set; }
		
		public Point OriginPoint {get;set;}

        public TooltipOrientation Position { get; set; }

        /// <summary>
        /// Worked out from Position on each read: Top gives Visible here and Collapsed for
        /// OrientationRight, and Right gives the reverse.
        /// </summary>
        public Visibility OrientationTop
        {
            get
            {
                return (TooltipOrientation.Top == Position) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public Visibility OrientationRight
        {
            get
            {
                return (TooltipOrientation.Right == Position) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public Thickness TriangleMargin { get; set; }

        public double ScrollViewerMaxHeight { get; set; }

        private void OnDeactivated(object sender, EventArgs e)
        {
            OnClose(null,null);
        }

        private void OnTick(object sender, EventArgs e)
        {
            // Stopped before Close so the timer cannot fire again after the window has closed.
            tm.Stop();
            Close();
        }

        private void OnClose(object sender, RoutedEventArgs e)
        {
            tm.Tick += OnTick;
            tm.Interval = TimeSpan.FromSeconds(0.15);
            tm.Start();
        }
    }

}
