using System.Windows;

namespace LearningCenterApp.Controls
{
    /// <summary>
    /// Shown while the app waits for its services; DataContext is the version text.
    /// </summary>
    public partial class SplashScreen : Window
    {
        public SplashScreen()
        {
            InitializeComponent();
        }
    }
}
