/*
 * A topmost window that binds its XAML to its own properties and closes itself shortly after it
 * loses activation. Deactivation calls the close handler, which wires the tick handler and starts
 * a DispatcherTimer; 0.15 seconds later the tick stops the timer and closes the window.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using System.Windows.Interop;
using System.Windows.Forms;

namespace LearningCenterApp.Controls
{
    /// <summary>
    /// PopupTooltipWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PopupTooltipWindow : Window
    {
        DispatcherTimer tm = new DispatcherTimer();

        public PopupTooltipWindow()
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

        public Point OriginPoint { get; set; }

        private void OnDeactivated(object sender, EventArgs e)
        {
            OnClose(null,null);
        }

        private void OnTick(object sender, EventArgs e)
        {
            // Stopping first keeps the timer from ticking again and calling Close on a window that
            // is already closing.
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
