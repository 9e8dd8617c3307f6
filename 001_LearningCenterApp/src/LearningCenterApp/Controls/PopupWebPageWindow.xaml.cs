using System;
using System.Windows;

namespace LearningCenterApp.Controls
{
    /// <summary>
    /// Shows a web page in a window of its own.
    /// </summary>
    public partial class PopupWebPageWindow : Window
    {
        public PopupWebPageWindow(string url)
        {
            InitializeComponent();
            browser.Source = new Uri(url);
        }
    }
}
