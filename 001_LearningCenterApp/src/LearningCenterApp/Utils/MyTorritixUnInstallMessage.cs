/*
 * Shows a notice that the update tool is missing, in a TipInfoWindow owned by the app's main
 * window. Show opens it modeless and ShowDialog opens it modal, each with different button texts.
 * Both attach the same two handlers through RegisterClick. Each handler closes the window and
 * records a telemetry event. The second button also opens a support page in the browser, but only
 * when the network check passes.
 */
using System.Windows;
using LearningCenterApp.Controls;

namespace LearningCenterApp.Utils
{
    public class MyTorritixUnInstallMessage
    {
        public static void Show()
        {
            TipInfoWindow window = new TipInfoWindow()
            {
                Owner = Application.Current.MainWindow,
                TipsTitle = Properties.Resources.MyTorritixNotInstallTipsTitle,
                TipsContent = Properties.Resources.MyTorritixNotInstallInfo,
                Btn1Content = Properties.Resources.Btn_NoThanks,
                Btn2Content = Properties.Resources.Btn_Locate
            };

            // The handlers must be attached before the window is shown; Show returns at once, so
            // they run later on the UI thread.
            RegisterClick(window);
            window.Show();
        }

        public static void ShowDialog()
        {
            TipInfoWindow window = new TipInfoWindow()
            {
                Owner = Application.Current.MainWindow,
                TipsTitle = Properties.Resources.MyTorritixNotInstallTipsTitle,
                TipsContent = Properties.Resources.MyTorritixNotInstallInfo,
                Btn1Content = Properties.Resources.Btn_NotNow,
                Btn2Content = Properties.Resources.Btn_GetOnline
            };

            RegisterClick(window);

            // Blocks the caller until one of the buttons closes the window or the user closes it.
            window.ShowDialog();
        }

        private static void RegisterClick(TipInfoWindow window)
        {
            window.Btn1Click += (sender, e) =>
                {
                    window.Close();
                    TelemetryHelper.AddTelemetry(Properties.Resources.AppNotInstalledNoThanks, "");
                };
            window.Btn2Click += (sender, e) =>
                {
                    window.Close();
                    TelemetryHelper.AddTelemetry(Properties.Resources.AppNotInstalledLocate, "");
                    // With no network, the second button only closes the window and records
                    // telemetry.
                    if (Utils.CheckNetworkStatus())
                        {
                            Utils.OpenUrlByWebBrowser("http://www.vendor.example/support/contents/us/en/04/article/Product-Support/Self-support-Knowledgebase/software-and-downloads/support-center");
                        }
                };
        }
    }
}
