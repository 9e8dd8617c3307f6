using System.Windows;

namespace LearningCenterApp.Controls
{
    /// <summary>
    /// A message over the main window with two buttons; the caller sizes it to cover the window
    /// and decides what each button does.
    /// </summary>
    public partial class TipInfoWindow : Window
    {
        public TipInfoWindow()
        {
            InitializeComponent();
            DataContext = this;
        }

        public event RoutedEventHandler Btn1Click;

        public event RoutedEventHandler Btn2Click;

        public string TipsTitle { get; set; }

        public string TipsContent { get; set; }

        public string Btn1Content { get; set; }

        public string Btn2Content { get; set; }

        private void Btn1_Click(object sender, RoutedEventArgs e)
        {
            Btn1Click?.Invoke(this, e);
        }

        private void Btn2_Click(object sender, RoutedEventArgs e)
        {
            Btn2Click?.Invoke(this, e);
        }
    }
}
