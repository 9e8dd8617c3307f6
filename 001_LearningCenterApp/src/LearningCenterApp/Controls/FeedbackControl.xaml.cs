/*
 * Hosts a Windows Forms WebBrowser inside the WPF control to show a feedback page, and returns the
 * app to its home page when the page's Finish button or the Back button is clicked. After a
 * navigation, a one-second timer polls the page for the element with id Finish and hooks its
 * click. Going home stops the timer, detaches and disposes the browser and clears the zoom flag,
 * so the next visit starts with a fresh browser.
 */
using LearningCenterApp.Utils.Log;
using LearningCenterApp.ViewModels;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using mshtml;
using Torritix.Client.LearningCenter.UI.Common;

namespace LearningCenterApp.Controls
{
    public partial class FeedbackControl : System.Windows.Controls.UserControl, IDisposable
    {
        /// <summary>
        /// Null until InitWebbrowser runs, and null again after disposal; the navigate command and
        /// the timer tick both read it.
        /// </summary>
        private System.Windows.Forms.WebBrowser webBrowser = null;
        private HtmlElement submitElement = null;
        private System.Windows.Threading.DispatcherTimer hookSubmitButtonTimer;
        /// <summary>
        /// Set once the zoom script has run, so ZoomFeedbackPage does nothing until
        /// DisposeWebbrowser clears it for the next browser.
        /// </summary>
        private bool isZoomed = false;


        public FeedbackControl()
        {
            try
            {
                this.InitializeComponent();
                this.DataContextChanged += FeedbackControl_DataContextChanged;
                this.InitTimer();
            }
            catch
            {
                throw;
            }
        }

        internal void InitWebbrowser()
        {
            this.webBrowser = new System.Windows.Forms.WebBrowser();
            this.webBrowser.ScriptErrorsSuppressed = true;
            this.webBrowser.IsWebBrowserContextMenuEnabled = false;
            this.webBrowser.Navigated += this.WebBrowser_Navigated;
            this.FeedbackHost.Child = this.webBrowser;
            this.FeedbackHost.Visibility = System.Windows.Visibility.Visible;
        }

        private void FeedbackControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                FeedbackViewModel vm = e.NewValue as FeedbackViewModel;
                if (vm != null)
                {
                    // The command is created only once per view model. The lambda reads
                    // this.webBrowser when it is invoked, so it follows a browser recreated by
                    // InitWebbrowser, and InitWebbrowser must run before it.
                    if (vm.NavigateCmd == null)
                    {
                        vm.NavigateCmd = new RelayCommand<Uri>((uri) =>
                        {
                            this.webBrowser.Navigate(uri);
                        });
                    }
                }
            }
            catch(Exception exp)
            {
                LogManager.Logger.Debug("FeedbackControl_DataContextChanged exception: " + exp.Message);
                throw;
            }      
        }

        private void ZoomFeedbackPage()
        {
            if(this.isZoomed)
            {
                return;
            }
            Window window = System.Windows.Application.Current.MainWindow;
            if (window != null)
            {
                PresentationSource source = PresentationSource.FromVisual(window);
                // M11 of the device transform is the horizontal DPI scale, for example 1.5 at 150%
                // display scaling.
                double factor = source.CompositionTarget.TransformToDevice.M11;
                LogManager.Logger.Debug("ZoomFeedbackPage, the factor is:" + factor.ToString());

                // In order to enlarge or narrow posion of elements in IFU page, that we need to update the style.zoom for those css style elements.
                IHTMLDocument2 doc = (IHTMLDocument2)this.webBrowser.Document.DomDocument;
                double? updatedZoomValue = null;
                string logFactor = "Defalut value";
                // Example: at 150% the factor is 1.5 and the zoom becomes 0.8; at 200% it is 0.6,
                // and above 225% it is 0.7. Below 125% the page keeps its own zoom.
                if (factor >= 1.25 && factor <= 1.5)
                {
                    updatedZoomValue = 0.8;
                }
                else if (factor > 1.5 && factor <= 2.25)
                {
                    updatedZoomValue = 0.6;
                }
                else if (factor > 2.25)
                {
                    updatedZoomValue = 0.7;
                }
                
                if (updatedZoomValue != null)
                {
                    // The en-US format keeps a dot as the decimal separator, so the script
                    // receives 0.8 rather than 0,8 under other cultures.
                    logFactor = ((double)updatedZoomValue).ToString("F1", CultureInfo.CreateSpecificCulture("en-US"));
                    doc.parentWindow.execScript("document.getElementById('QtnId-All').style.zoom=" + logFactor, "JScript");
                }
                LogManager.Logger.Debug("The effective factor for In-App Feedback:{0}", logFactor);
                this.isZoomed = true;
            }
        }

        private void WebBrowser_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {   
            // Ignores Navigated events whose Url differs from the browser's current Url.
            if (this.webBrowser.Url.Equals(e.Url) == false)
            {
                return;
            }

            // Hooking starts only while the view model's TriggerNavigate is true; GoBackHomePage
            // clears it so that later navigations do not restart the timer.
            if (this.DataContext != null
                && (this.DataContext as FeedbackViewModel).TriggerNavigate)
            {               
                this.hookSubmitButtonTimer.Start();
            }
        }

        private void InitTimer()
        {
            this.hookSubmitButtonTimer = new System.Windows.Threading.DispatcherTimer();
            this.hookSubmitButtonTimer.Interval = TimeSpan.FromSeconds(1);
            this.hookSubmitButtonTimer.Tick += this.HookSubmitButtonTimer_Tick;
        }

        private void HookSubmitButtonTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // The page may not have rendered the Finish button yet. A missing element, or a
                // document that throws because it is not ready, leaves the timer running so it can
                // retry on the next tick.
                submitElement = this.webBrowser.Document.GetElementById("Finish");
                if (submitElement != null)
                {
                    submitElement.AttachEventHandler("onclick", this.OnSubmitClick);
                    this.hookSubmitButtonTimer.Stop();
                }
            }
            catch(System.NullReferenceException exp)
            {
                LogManager.Logger.Debug("HookSubmitButtonTimer_Tick exception: " + exp.Message);
            }
        }

        private void BindJsEvents()
        {
            IHTMLDocument2 elementHolder = (IHTMLDocument2)this.webBrowser.Document.DomDocument;

            if (elementHolder != null && elementHolder.parentWindow != null)
            {
                // Ctrl plus mouse wheel is blocked so the page cannot be zoomed by hand, and the
                // second script limits touch panning to vertical using the page's $ function.
                elementHolder.parentWindow.execScript("document.onmousewheel=function(e) {if(event.ctrlKey) return false;}", "javascript");
                elementHolder.parentWindow.execScript("$('html').css('-ms-touch-action','pan-y')", "javascript");
            }
        }

        private void OnSubmitClick(object sender, EventArgs e)
        {
            this.GoBackHomePage();
        }

        private void OnBackClick(object sender, RoutedEventArgs e)
        {
            this.GoBackHomePage();
        }

        private void GoBackHomePage()
        {
            FeedbackViewModel fvm = this.DataContext as FeedbackViewModel;
            // Clearing TriggerNavigate first stops any further Navigated event from restarting the
            // hook timer. The browser is disposed before the home page content is switched in.
            fvm.TriggerNavigate = false;
            this.DisposeWebbrowser();
            fvm.UpdateHomePageContentAction.Invoke(HomePageContentEnum.HomePage);
        }

        // disposes WebBrowser
        public void DisposeWebbrowser()
        {
            // Stopping the timer first keeps its tick from reading the browser after it is
            // disposed; resetting isZoomed lets the next page be zoomed again.
            this.hookSubmitButtonTimer.Stop();
            this.isZoomed = false;
            this.FeedbackHost.Child = null;
            this.FeedbackHost.Visibility = Visibility.Collapsed;
            this.Dispose();
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Calls after the first do nothing, because the field is set to null once the browser is
        /// disposed.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.webBrowser != null)
                {
                    this.webBrowser.Stop();
                    this.webBrowser.Dispose();
                    this.webBrowser = null;
                }
            }
        }
    }
}
