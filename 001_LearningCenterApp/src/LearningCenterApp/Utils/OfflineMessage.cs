/*
 * Shows an offline tip window over the application's main window with a "not now" and a "get
 * online" button. Click handlers are attached before the window is shown. Both buttons close the
 * window and log a telemetry event, and "get online" also asks the main window's view model to
 * show the wireless troubleshooter article.
 */
using LearningCenterApp.Controls;
using LearningCenterApp.Properties;
using System.Windows;

namespace LearningCenterApp.Utils
{
    public class OfflineMessage
    {
        public static void Show()
        {
            TipInfoWindow window = new TipInfoWindow();
            window.Owner = Application.Current.MainWindow;
            window.TipsTitle = Resources.OfflineTipsTitle;
            window.TipsContent = Resources.OfflineMessage;
            window.Btn1Content = Resources.Btn_NotNow;
            window.Btn2Content = Resources.Btn_GetOnline;
            RegisterClick(window);
            // With no main window, the owner is null, sizing is skipped and the window opens at
            // its default placement.
            if (window.Owner != null)
            {
                // Fits the tip one pixel inside the owner on every side; an owner at 100,50 sized
                // 800x600 gives a tip at 101,51 sized 798x598.
                if (window.Owner.WindowState != WindowState.Maximized)
                {
                    window.Left = window.Owner.Left + 1;
                    window.Top = window.Owner.Top + 1;
                    window.Width = window.Owner.Width - 2;
                    window.Height = window.Owner.Height - 2;
                }
                else
                {
                    window.WindowState = WindowState.Maximized;
                }
            }
            window.Show();
        }

        private static void RegisterClick(TipInfoWindow window)
        {
            window.Btn1Click += (sender, e) =>
            {
                window.Close();
                TelemetryHelper.AddTelemetry(Resources.NotNowEvent, string.Empty);
            };
            window.Btn2Click += (sender, e) =>
            {
                window.Close();
                TelemetryHelper.AddTelemetry(Resources.GetOnlineEvent, string.Empty);
                // Both casts are checked, so with any other main window type or data context the
                // click only closes the window and logs.
                MainwindowReplacement mainWindow = Application.Current.MainWindow as MainwindowReplacement;
                if (mainWindow != null)
                {
                    ViewModels.MainWindowViewModel viewModel = mainWindow.DataContext as ViewModels.MainWindowViewModel;
                    if (viewModel != null)
                    {
                        viewModel.ShowWirelessTroubleshooterAritle();
                    }
                }
            };
        }
    }
}
