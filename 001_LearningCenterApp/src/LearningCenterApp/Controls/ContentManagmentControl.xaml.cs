/*
 * Shows help articles in a Windows Forms WebBrowser hosted inside a WPF user control, with an
 * article list, a back button and a feedback bar over the bottom of the page. Picking a list item
 * navigates the shared browser and resets the feedback bar. Browser events route mouse signals
 * from the page, push outside links to the system browser, and set the page language once a local
 * page loads. The back button throws the browser away and builds a new one, so every handler and
 * the HtmlArticle wrapper must be wired again each time through RenewWebBrowser.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using Torritix.Tribbles.Plugins.ContentManager.Contracts;
using LearningCenterApp.Utils;
using LearningCenterApp.Utils.Log;
using LearningCenterApp.ViewModels;
using Torritix.Client.Framework;
using mshtml;
using Application = System.Windows.Application;
using Keyboard = System.Windows.Input.Keyboard;
using Point = System.Windows.Point;
using WebBrowser = System.Windows.Forms.WebBrowser;

namespace LearningCenterApp.Controls
{
    /// <summary>
    /// Interaction logic for ContentManagmentControl.xaml
    /// </summary>
    public partial class ContentManagmentControl : System.Windows.Controls.UserControl, IDisposable
    {
        /// <summary>
        /// Replaced by RenewWebBrowser on every back click, so never keep a reference to an older
        /// instance.
        /// </summary>
        public WebBrowser webBrowser;
        /// <summary>
        /// Wraps the current webBrowser and is disposed together with it in CleanBrowserUp.
        /// </summary>
        private HtmlArticle htmlArticle;
        /// <summary>
        /// Starts true and turns false after the first failed network check on a new-window
        /// request; from then on links open with no check.
        /// </summary>
        private bool showNetworkError = true;

        public ContentManagmentControl()
        {
            InitializeComponent();
            // TextBlock.Inlines cannot be bound: copy the view model's SupportAssist prompt in.
            DataContextChanged += (s, e) =>
            {
                if (e.NewValue is ContentManagementViewModel vm)
                    vm.SupportAssistAppPromtInfo.CollectionChanged += (c, a) =>
                    {
                        SupportAssistPromptTxt.Inlines.Clear();
                        SupportAssistPromptTxt.Inlines.AddRange(vm.SupportAssistAppPromtInfo.ToList());
                    };
            };
            System.Windows.EventManager.RegisterClassHandler(typeof(System.Windows.Window), PreviewKeyDownEvent, new System.Windows.Input.KeyEventHandler(OnPreviewKeyDown)); 
            // Navigating to about:blank gives the browser a document before any article is chosen.
            InitWebBrowser();
        }

        ~ContentManagmentControl()
        {
            // With false, Dispose(bool) returns at once, so the browser is torn down only by an
            // explicit Dispose call.
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void InitWebBrowser()
        {
            RenewWebBrowser();
            webBrowser.Navigate("about:blank");
        }

        private void RenewWebBrowser()
        {
            // Drop and the context menu are turned off so the user cannot load other content into
            // the view or use the browser's own menu.
            webBrowser = new WebBrowser
            {
                AllowWebBrowserDrop = false,
                IsWebBrowserContextMenuEnabled = false
            };
            // Putting the new browser into the contentRender host replaces any earlier child.
            contentRender.Child = webBrowser;
            webBrowser.DocumentCompleted += WebBrowser_DocumentCompleted;
            webBrowser.Navigating += WebBrowser_Navigating;
            webBrowser.ScriptErrorsSuppressed = true;
            // Built after the handlers are attached, so the wrapper is bound to this browser
            // instance.
            htmlArticle = HtmlArticle.CreateArticle(webBrowser);
            webBrowser.NewWindow += OnWebBrowserNewWindow;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing) return;
            Tryblock.Run(() =>
            {
                CleanBrowserUp();
            }, LogManager.Logger, (ex) =>
            {
                LogManager.Logger.Error("When try to dispose a HtmlArticle class instance:" + ex.Message);
            });
        }

        /// <summary>
        /// Returns the cursor in screen pixels, the same space as PointToScreen, so
        /// CheckAndShowFeedbackBar can compare the two directly.
        /// </summary>
        private static Point GetMousePositionWindowsForms()
        {
            System.Drawing.Point point = System.Windows.Forms.Control.MousePosition;
            return new Point(point.X, point.Y);
        }

        void OnPreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
        }
        /// <summary>
        /// Reads the href of the element that opened the window and passes it to the system
        /// browser. Cancelling always stops the embedded browser from opening its own window, even
        /// when no href is found.
        /// </summary>
        void OnWebBrowserNewWindow(object sender, CancelEventArgs e)
        {
            Tryblock.Run(() =>
            {
                WebBrowser wb = sender as WebBrowser;
                if (wb != null)
                {
                    string url = wb.Document.ActiveElement.GetAttribute("href");
                    if (!string.IsNullOrEmpty(url))
                    {
                        // While the flag is still true, a failed check drops the link and clears
                        // the flag. After that, links open without any check.
                        if (showNetworkError)
                        {
                            if (!Utils.Utils.CheckNetworkStatus())
                            {
                                showNetworkError = false;
                            }
                            else
                            {
                                Utils.Utils.OpenUrlByWebBrowser(url);
                            }
                        }
                        else
                        {
                            Utils.Utils.OpenUrlByWebBrowser(url);
                        }
                    }
                }
                // Set inside the try, so an exception thrown before this point leaves the new
                // window uncancelled.
                e.Cancel = true;
            }, LogManager.Logger, (ex) =>
            {
                LogManager.Logger.Error(string.Format("OnWebBrowserNewWindow:{0}", ex.Message));
            });
        }

        /// <summary>
        /// Does nothing when no browser exists, so it is safe to call twice. Stop runs only if a
        /// document loaded, before the control is disposed.
        /// </summary>
        private void CleanBrowserUp()
        {
            if (webBrowser == null) return;
            if (htmlArticle != null) htmlArticle.Dispose();
            if (webBrowser.Document != null) webBrowser.Stop();
            webBrowser.Dispose();
            webBrowser = null;
        }

        private void WebBrowser_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            Tryblock.Run(() =>
            {
                string url = e.Url.ToString().ToLower(CultureInfo.CurrentCulture);
                if (url.Trim('/') == "cmd://onmousedown")
                {
                    // A click inside the page closes an open search popup and moves focus into the
                    // document.
                    if (Application.Current.MainWindow is MainwindowReplacement mainWindow)
                    {
                        if (mainWindow.searchControl.DataContext is SearchViewModel searchModel && searchModel.PopupIsOpen)
                            searchModel.PopupIsOpen = false;
                    }
                    if (webBrowser.Document != null) webBrowser.Document.Focus();
                    e.Cancel = true;
                }
                else if (url.Trim('/') == "cmd://onmousemove" || url.Trim('/') == "cmd://onmouseover")
                {
                    e.Cancel = true;
                    // Any mouse movement over the page may bring up the feedback bar when the
                    // cursor is near the bottom edge.
                    CheckAndShowFeedbackBar();
                }
                else if (url.Trim('/') == "cmd://onscroll")
                {
                    e.Cancel = true;
                }
                else
                {
                    // Links that are not local are sent to the system browser when the network is
                    // up. They are cancelled here either way, so the article never leaves the
                    // embedded view.
                    if (IsShowInNewWindow(e.Url))
                    {
                        if (Utils.Utils.CheckNetworkStatus())
                        {
                            Utils.Utils.OpenUrlByWebBrowser(e.Url.ToString());
                        }
                        e.Cancel = true;
                    }
                }
            }, LogManager.Logger, (ex) =>
            {
                LogManager.Logger.Error(StringUtil.Format("WebBrowser_Navigating:{0}", ex.Message));
            });
        }

        /// <summary>
        /// True for any non-file URI except about:blank and the listed video hosts. For example, an
        /// http article link gives true, while a local file or a YouTube embed gives false and
        /// loads inside the view.
        /// </summary>
        private bool IsShowInNewWindow(Uri navigatingUri)
        {
            var url = navigatingUri.ToString();

            return !navigatingUri.IsFile && !url.Contains("http://player.ooyala.com/ooyala_storage.html") &&
                   !url.Contains("l.ooyala.com") && !url.Contains("about:blank") && !url.ToLower(CultureInfo.CurrentCulture).Contains("youtube");
        }

        private void WebBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            Tryblock.Run(() =>
            {
                var httpNavigateUrl =  e.Url.OriginalString.Trim('/');
                if (httpNavigateUrl.Contains("http://"))
                {
                    return;
                }
                if (webBrowser != null)
                {
                    dynamic windowObject = webBrowser.Document.Window.DomWindow;
                    // DomWindow yields Missing.Value when no script window is available, and the
                    // page script calls are skipped.
                    if (windowObject != Missing.Value)
                    {
                        // When the main window's language combo box has the matching display item
                        // selected, the page gets "ZH-CN". Otherwise it gets the current UI
                        // culture name.
                        if ((((MainwindowReplacement)Application.Current.MainWindow.FindName("mainWindow"))!=null && 
                            ((MainwindowReplacement)Application.Current.MainWindow.FindName("mainWindow")).language_combobox!=null) &&
                            ((MainwindowReplacement)Application.Current.MainWindow.FindName("mainWindow")).language_combobox.SelectedItem != null && ((LANLARELCultural)((MainwindowReplacement)Application.Current.MainWindow.FindName("mainWindow")).language_combobox.SelectedItem).CultureDisplay.Equals("译文"))
                          windowObject.parent.invokeMethodbyName("setlanguage", "ZH-CN"); // Pseudo-loc content
                        else
                        windowObject.parent.invokeMethodbyName("setlanguage", CultureInfo.CurrentUICulture.ToString()); // Pseudo-loc content
                    }
                }
                if (webBrowser != null)
                {
                    dynamic windowObject = webBrowser.Document.Window.DomWindow;
                    if (windowObject != Missing.Value)
                    {
                        HtmlDocument doc = webBrowser.Document;
                        if (doc != null)
                        {
                            // add the mousewheel event to div-centerctl for listening mouse wheel event for web browser control.
                            HTMLDivElement divControl = (HTMLDivElement)((HTMLDocument)doc.DomDocument).getElementById("div-centerctl");
                            if (divControl != null)
                            {
                                // Replaces any wheel handler the page set on the element. The page
                                // keeps the handler's return value, which decides whether the
                                // wheel acts.
                                divControl.onmousewheel = new Func<IHTMLEventObj, bool>((IHTMLEventObj evtObj) =>
                                {
                                    return DocEvents_onmousewheel(evtObj);
                                });
                            }

                            HTMLDocument document = (HTMLDocument)doc.DomDocument;
                            if (document != null)
                            {
                                // Focusing the document lets keyboard and wheel input reach the
                                // page without a first click.
                                document.focus();
                            }
                        }
                    }
                }
            }, LogManager.Logger, (ex) =>
            {
                LogManager.Logger.Error("WebBrowser_DocumentCompleted error: " + ex.Message);
                LogManager.Logger.Error("WebBrowser_DocumentCompleted error: " + ex.StackTrace);
            });
        }

        /// <summary>
        /// Returning false from an MSHTML event handler cancels the default action. Ctrl plus wheel
        /// is therefore blocked, which stops zooming, while a plain wheel still scrolls.
        /// </summary>
        private bool DocEvents_onmousewheel(IHTMLEventObj evtObj)
        {
            if ((Keyboard.IsKeyDown(Key.LeftCtrl)) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// when change the article or back to home page ,need invoke this function
        /// </summary>
        public void SetArticleFeedbackCollapse()
        {
            ArticleFeedbackBorder.Opacity = 0;
            if (ArticleFeedbackContainer.Visibility == Visibility.Visible)
            {
                ArticleFeedbackContainer.Visibility = Visibility.Collapsed;
            }
        }
        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Stays 0 when the sender is not a ListBox, so the first article is chosen in that
            // case.
            int selectedIndex = 0;

            Tryblock.Run(() =>
            {
                GetMoreSupportTxt.ToolTip = Utils.Utils.GetInlinesText(GetMoreSupportTxt.Inlines);
            });

            if (sender is System.Windows.Controls.ListBox listbox)
            {
                selectedIndex = listbox.SelectedIndex;
            }

            var viewModel = DataContext as ContentManagementViewModel;
            if (viewModel == null)
            {
                return;
            }

            // The selected index is -1 when the selection is cleared. Such an index, or one past
            // the list, returns without navigating.
            if (selectedIndex < 0 || selectedIndex >= viewModel.ContentList.Count)
            {
                return;
            }
            // The order matters: the index is stored before navigation, and
            // CheckAndShowFeedbackBar later reads that index from CurCategory. The bar is then
            // collapsed and prepared again only if the article has no completed feedback entry,
            // matched by title.
            Tryblock.Run(() =>
            {
                viewModel.ArticleIndexInCategory = selectedIndex;
                webBrowser.Navigate(viewModel.ContentList[selectedIndex].ContentPath);
                SetArticleFeedbackCollapse();

                if (!viewModel.FeedbackCompletedList.ContainsKey(viewModel.ContentList[selectedIndex].Title))
                {
                    viewModel.ParpareFeedbackBarShow(ArticleFeedbackBorder, 15);
                }
            }, LogManager.Logger, (ex) =>
            {
                LogManager.Logger.Error("ListBox_SelectionChanged error: " + ex.Message);
            });

        }

        /// <summary>
        /// Called when [selection changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        public void ListBox_SelectionChanged(object sender)
        {
            int selectedIndex = 0;

            GetMoreSupportTxt.ToolTip = Utils.Utils.GetInlinesText(GetMoreSupportTxt.Inlines);

            if (sender is System.Windows.Controls.ListBox listbox)
            {
                selectedIndex = listbox.SelectedIndex;
            }

            var viewModel = DataContext as ContentManagementViewModel;
            if (viewModel == null)
            {
                return;
            }

            if (selectedIndex < 0 || selectedIndex >= viewModel.ContentList.Count)
            {
                return;
            }
            Tryblock.Run(() =>
            {
                viewModel.ArticleIndexInCategory = selectedIndex;
                webBrowser.Navigate(viewModel.ContentList[selectedIndex].ContentPath);
                SetArticleFeedbackCollapse();

                if (!viewModel.FeedbackCompletedList.ContainsKey(viewModel.ContentList[selectedIndex].Title))
                {
                    viewModel.ParpareFeedbackBarShow(ArticleFeedbackBorder, 15);
                }
            }, LogManager.Logger, (ex) =>
            {
                LogManager.Logger.Error("ListBox_SelectionChanged error: " + ex.Message);
            });

        }

        private void OnBackClick(object sender, RoutedEventArgs e)
        {
            // A fresh browser drops all state of the old article. It is not navigated to
            // about:blank as the constructor's browser is, so it stays empty until the next
            // selection.
            CleanBrowserUp();
            RenewWebBrowser();

            // Return HomePage Content Display.
            var viewModel = this.DataContext as ContentManagementViewModel;
            viewModel?.UpdateHomePageContentAction(HomePageContentEnum.HomePage);//update HomePageContent_grid view

            // Hides the feedback container and bar so they do not carry over to the home page.
            if (ArticleFeedbackContainer.Visibility == Visibility.Visible)
            {
                ArticleFeedbackContainer.Visibility = Visibility.Collapsed;
            }
            if (ArticleFeedbackBorder.Opacity > 0)
            {
                ArticleFeedbackBorder.Opacity = 0;
            }
        }

        /// <summary>
        /// Focuses the document and then scrolls its window horizontally by offset pixels. It
        /// returns with no effect if no document has loaded.
        /// </summary>
        private void ScrollArticle(int offset)
        {
            HtmlDocument doc = webBrowser.Document;
            if (doc == null) return;
            doc.Focus();
            IHTMLDocument2 document = (IHTMLDocument2)doc.DomDocument;
            document?.parentWindow.scrollBy(offset, 0);
        }

        private void CheckAndShowFeedbackBar()
        {
            // Skips the work when the bar is already fully shown and visible.
            if (ArticleFeedbackBorder.Opacity >= 1 && ArticleFeedbackBorder.Visibility == System.Windows.Visibility.Visible)
                return;

            if (DataContext is ContentManagementViewModel viewModel)
            {
                // The current article is looked up by ArticleIndexInCategory in CurCategory. If
                // feedback is already completed for its title, the bar never shows.
                if (viewModel.FeedbackCompletedList.ContainsKey(viewModel.CurCategory.Articles.ToList()[viewModel.ArticleIndexInCategory].Title))
                    return;

                Point pointMousePosition = GetMousePositionWindowsForms();
                Point pointThisControlPosition = this.PointToScreen(new Point(0, 0));

                if (Application.Current.MainWindow is MainwindowReplacement mainWindow)
                {
                    double scaleYRatio = mainWindow.ScaleYRatio;
                    double scaleXRatio = mainWindow.ScaleXRatio;
                    float dpiFactor = LearningCenterApp.Utils.Utils.DpiFactor;
                    // Control size in DIPs is scaled by the window ratios and divided by the DPI
                    // factor, then compared with screen pixels. For example, with the control at
                    // screen (100,200), an ActualHeight of 500, a 60-high container and every
                    // factor 1, the bar shows for a cursor Y between 640 and 700, with X inside
                    // the control's width.
                    if (pointMousePosition.X > pointThisControlPosition.X
                        && pointMousePosition.X < pointThisControlPosition.X + this.ActualWidth * scaleXRatio / dpiFactor
                        && pointMousePosition.Y > (pointThisControlPosition.Y + this.ActualHeight * scaleYRatio / dpiFactor - ArticleFeedbackContainer.Height*scaleYRatio / dpiFactor)
                        && pointMousePosition.Y <  pointThisControlPosition.Y + this.ActualHeight * scaleYRatio / dpiFactor)
                    {
                        viewModel.ShowFeedbackBar(ArticleFeedbackBorder);
                    }
                }
            }
        }
    }
}
