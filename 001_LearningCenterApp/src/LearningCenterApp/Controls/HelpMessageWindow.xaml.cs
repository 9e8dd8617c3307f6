/*
 * Topmost help popup that binds its XAML to its own Message and closes itself 0.15 seconds after
 * losing focus or after OnClose runs, through one shared timer.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Forms;

namespace LearningCenterApp.Controls
{
    /// <summary>
    /// HelpMessageWindow.xaml - Help Message window
    /// Interaction logic for HelpMessageWindow.xaml
    /// </summary>
    public partial class HelpMessageWindow : System.Windows.Window
    {
        public string Message { get; set; }

        DispatcherTimer tm = new DispatcherTimer();

        public HelpMessageWindow()
        {
            this.InitializeComponent();
            this.Deactivated += new EventHandler(OnDeactivated);
            tm.Tick += OnTick;
            // Binding to itself lets the XAML read Message.
            this.DataContext = this;
            this.Topmost = true;
        }

        void OnDeactivated(object sender, EventArgs e)
        {
            OnClose(null, null);
        }

        void OnTick(object sender, EventArgs e)
        {
            tm.Stop();
            // Unsubscribing first stops any Deactivated raised during Close from rearming the
            // timer.
            this.Deactivated -= OnDeactivated;
            this.Close();
        }

        void OnClose(object sender, RoutedEventArgs e)
        {
            // Both close paths only arm the timer, so repeated calls restart it rather than
            // closing twice.
            tm.Interval = TimeSpan.FromSeconds(.15);
            tm.Start();
        }
    }
}
