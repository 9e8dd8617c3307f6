    /*
     * Makes links in an article page act inside the app. Each given HTML element gets a click
     * handler that reads its commandType attribute, then either opens another article by title or
     * starts a Windows troubleshooter. InitializeElement must be called to attach the handlers,
     * and Dispose empties the element list. Article jumps go through the main window's view model,
     * while troubleshooters are system executables launched only when the file is found in the
     * system folder.
     */
    using Torritix.Client.LearningCenter.UI.Plugins.DeviceInfo.Repositories;
    using LearningCenterApp.Utils;
    using LearningCenterApp.Utils.Log;
    using LearningCenterApp.ViewModels;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Windows;
    using System.Windows.Forms;

    namespace LearningCenterApp.Controls
    {
        public class HtmlExecutableElement : IDisposable
        {
            /// <summary>
            /// The constructor replaces this with the caller's own list, so clearing it in Dispose
            /// also empties that list.
            /// </summary>
            private List<HtmlElement> runInAppElements = new List<HtmlElement>();

            /// <summary>
            /// The click handler attached to each element, kept so that Dispose detaches that same handler.
            /// </summary>
            private Dictionary<HtmlElement, EventHandler> clickHandlers = new Dictionary<HtmlElement, EventHandler>();

            public HtmlExecutableElement(List<HtmlElement> elements)
            {
                runInAppElements = elements;
            }

            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            public void InitializeElement()
            {
                foreach (HtmlElement ele in runInAppElements)   
                {
                    // The lambda passes the element itself as sender, because RunApp_Click reads
                    // all its attributes from that element.
                    clickHandlers[ele] = (sender1, e1) => RunApp_Click(ele, EventArgs.Empty);
                    ele.AttachEventHandler("onclick", clickHandlers[ele]);
                    LogManager.Logger.Debug(StringUtil.Format("UpdateExecableElement RunInApp element html : {0}", ele.OuterHtml));
                }
            }

            protected virtual void Dispose(bool disposing)
            {
                if (disposing)
                {
                    if (this.runInAppElements.Count > 0)
                    {
                        foreach (HtmlElement ele in runInAppElements)
                        {
                            ele.DetachEventHandler("onclick", clickHandlers[ele]);
                        }
                        this.runInAppElements.Clear();
                        this.clickHandlers.Clear();
                    }
                }
            }

            private void RunApp_Click(object sender, EventArgs e)
            {
                HtmlElement ele = sender as HtmlElement;
                // Example: commandType Article with a title in parameter0 opens that article, and
                // commandType Command with parameter0 PrinterDiagnostic runs msdt.exe /id
                // PrinterDiagnostic. Any other value is only logged.
                string commandType = ele.GetAttribute("commandType").ToString();
                switch (commandType)
                {
                    case "Article":
                        string title = ele.GetAttribute("parameter0").ToString();
                        this.RedirectArticleUsingArticleTitle(title);
                        break;
                    case "Command":
                        string parameter0 = ele.GetAttribute("parameter0").ToString();
                        string parameter1 = ele.GetAttribute("parameter1").ToString();
                        // Elements without a parameter0 value fall back to an attribute named
                        // parameter.
                        if (string.IsNullOrEmpty(parameter0))
                        {
                            parameter0 = ele.GetAttribute("parameter").ToString();
                        }
                        this.LaunchApplicationUsingParameter(parameter0, parameter1);
                        break;
                    default:
                        LogManager.Logger.Debug(StringUtil.Format("RunApp_Click commandType : {0}", commandType));
                        break;
                }
            }

            private void RedirectArticleUsingArticleTitle(string title)
            {
                // The article is looked up by its title and then its category is found, because
                // ShowFeaturedArticle needs the category title as well.
                AlbedexContentManagerUtility contentManager = new AlbedexContentManagerUtility();
                var article = contentManager.GetArticle(title);
                var category = contentManager.GetCategory(article);
                var mainwindow = System.Windows.Application.Current.MainWindow as MainwindowReplacement;
                // Nothing happens unless the main window is a MainwindowReplacement whose
                // DataContext is a MainWindowViewModel.
                if (mainwindow != null)
                {
                    var mainwindowVm = mainwindow.DataContext as MainWindowViewModel;
                    if (mainwindowVm != null)
                    {
                        mainwindowVm.ShowFeaturedArticle(category.Title, article.Title);
                    }
                }
            }

            private void LaunchApplicationUsingParameter(string parameter0, string parameter1)
            {
                string fileName = string.Empty;
                string arguments = string.Empty;
                // parameter1 is only written to the log.
                switch (parameter0)
                {
                    // SupportAssist is handled by the view model and leaves fileName empty, so no
                    // process is started below.
                    case "SupportAssist":
                        var mainwindow = System.Windows.Application.Current.MainWindow as MainwindowReplacement;
                        if (mainwindow != null)
                        {
                            var mainwindowVm = mainwindow.DataContext as MainWindowViewModel;
                            if (mainwindowVm != null)
                            {
                                mainwindowVm.ArticlePageViewModel.LaunchSupportAssist();
                            }
                        }
                        break;
                    case "NetworkDiagnostics":
                        // Runs the network diagnostics entry point of ndfapi through rundll32 from
                        // the system folder.
                        fileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "rundll32.exe");
                        arguments = " ndfapi,NdfRunDllDiagnoseIncident";
                        break;
                    case "WindowsUpdateDiagnostic":
                    case "DeviceDiagnostic":
                    case "PrinterDiagnostic":
                    case "PerformanceDiagnostic":
                    case "AudioPlaybackDiagnostic":
                    case "AudioRecordingDiagnostic":
                    case "PowerDiagnostic":
                    case "NetworkDiagnosticsWeb":
                        // Example: PowerDiagnostic gives msdt.exe in the system folder with the
                        // arguments /id PowerDiagnostic.
                        fileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "msdt.exe");
                        arguments = " /id " + parameter0;
                        break;
                    default:
                        fileName = string.Empty;
                        arguments = string.Empty;
                        LogManager.Logger.Debug(StringUtil.Format("GetApplicationParameter input paramter0 is {0}, parameter1 is {1} is not supported.", parameter0, parameter1));
                        break;
                }                    

                // Empty file names from the default and SupportAssist cases fail this check, and
                // so does a tool missing from the system. In each case nothing is launched, and
                // the missing-tool case logs nothing.
                if (File.Exists(fileName))
                {
                    this.LaunchApplication(fileName, arguments);
                }
            }

            private void LaunchApplication(string filePath, string arguments)
            {
                try
                {
                    using (Process p = new Process())
                    {
                        // With UseShellExecute false the file path is run directly, and CreateNoWindow
                        // keeps a console window from appearing; the process is not waited on.
                        p.StartInfo = new ProcessStartInfo
                        {
                            UseShellExecute = false,
                            CreateNoWindow = true,
                            FileName = filePath,
                            Arguments = arguments,
                        };
                        p.Start();
                    }
                }
                catch (System.ComponentModel.Win32Exception e)
                {
                    // Only a Win32Exception, raised when the executable cannot be started, is
                    // caught and logged with its codes; other exceptions reach the caller.
                    LogManager.Logger.Error(StringUtil.Format("HtmlArticle LaunchApplication exception Message: {0}, \r\n ErrorCode: {1}, NativeErrorCode: {2}", e.Message, e.ErrorCode.ToString(), e.NativeErrorCode.ToString()));
                }
            }
        }
    }
