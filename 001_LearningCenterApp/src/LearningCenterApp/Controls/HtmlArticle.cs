/*
 * Prepares each help article that finishes loading in a WinForms WebBrowser and lets its video
 * covers and runnable elements react to clicks. CreateArticle subscribes to DocumentCompleted, and
 * that handler drives everything in a fixed order: inject script libraries and, for Japanese or
 * Chinese UI, a rewritten stylesheet; add the inline player script; then find the cover images and
 * the runnable elements. The jQuery-based functions in ScriptToBeInjected are called by name
 * through InvokeScript, so they must be in the page before InitVideoCover or PlayVideo run. The
 * temporary stylesheet path and the tracked elements live in fields, which Dispose releases.
 */
namespace LearningCenterApp.Controls
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;
    using System.Windows;
    using System.Windows.Forms;
    using Torritix.Client.Framework;
    using Torritix.Client.LearningCenter.Model;
    using LearningCenterApp.Controls;
    using LearningCenterApp.Properties;
    using LearningCenterApp.Utils;
    using LearningCenterApp.Utils.Log;
    using mshtml;

    /// <summary>
    /// To Control the Article
    /// </summary>
    public class HtmlArticle : IDisposable
    {
        #region Private Member

        /// <summary>
        /// The ScriptToBeinjected
        /// </summary>
        private const string ScriptToBeInjected =
                                                    @"function playOO(ele) {
                                                         if (window.player != undefined && window.player != null) {
                                                                window.player.destroy();
                                                                window.player = null;
                                                                 $('.VideoShield').show();
                                                                 $('.players').detach();
                                                         }
                                                         var pID = PlayerInitialization(ele);
                                                         var videoShield = $(ele);
                                                         OO.ready(function () {
                                                               window.player = OO.Player.create(pID, ParseEC(videoShield.attr('videosrc')), {autoplay:true});
                                                         });
                                                     }

                                                     function playYT(ele,lan){
                                                         if (window.player != undefined && window.player != null) {
                                                                window.player.stopVideo();
                                                                window.player.destroy();
                                                                window.player = null;
                                                                 $('.VideoShield').show();
                                                                 $('.players').detach();
                                                         }

                                                         setTimeout(function(){
                                                         var pID = PlayerInitialization(ele);
                                                         var videoShield = $(ele);
                                                         window.player = new YT.Player(pID, {
                                                              videoId: ParseYTVID(videoShield.attr('videosrc')),
                                                                playerVars: { 'autoplay': 1,'hl': lan, 'cc_lang_pref': lan, 'cc_load_policy': 1, 'showinfo': 0, 'rel': 0, 'modestbranding': 1 },
                                                                events: {
                                                                            'onReady': onPlayerReady,
                                                                            'onStateChange': onPlayerStateChange
                                                                          }
                                                            });}, 1000);
                                                     }

                                                      // The API will call this function when the video player is ready.
                                                      function onPlayerReady(event) {
                                                        event.target.playVideo();
                                                      }

                                                      // The API calls this function when the player's state changes.
                                                      function onPlayerStateChange(event) {
                                                      }

                                                     function PlayerInitialization(ele)
                                                     {
                                                         var videoShield = $(ele);
                                                         if (videoShield != undefined && videoShield != null) {
                                                             videoShield.after(""<div class='players' style='z-index:-1;'></div>"");
                                                             var videoPlayer = videoShield.next('div');
                                                             videoPlayer.attr('id','player' + videoShield.attr('id'));
                                                             videoPlayer.css('margin-top', videoShield.css('margin-top'));
                                                             videoPlayer.width(videoShield.width());
                                                             videoPlayer.height(videoShield.height());
                                                             videoShield.hide();
                                                             return videoPlayer.attr('id');
                                                         }
                                                         return '';
                                                     }

                                                     function InitVideoShield() {
                                                         $(window.document.body).css('overflow-y', 'hidden');
                                                         HideXScroll();
                                                     }

                                                     function ParseEC(src)
                                                     {
                                                         var ec = src.indexOf('ec=');
                                                         return src.substring(ec + 3, ec + 35);
                                                     }

                                                     function ParseYTVID(src)
                                                     {
                                                        var startIndex = src.indexOf('Youtube:');
                                                        return src.substring(startIndex + 8);
                                                     }
                                                    ";

        #endregion Private Member

        /// <summary>
        /// The disposed
        /// </summary>
        private bool disposed = false;

        /// <summary>
        /// The web browser
        /// </summary>
        private WebBrowser webBrowser;

        /// <summary>
        /// The executabl element
        /// </summary>
        private HtmlExecutableElement executablElement;

        /// <summary>
        /// The isYoutubeArticle
        /// </summary>
        private bool isYoutubeArticle;

        /// <summary>
        /// The temporaryCSS
        /// </summary>
        private string temporaryCSS = string.Empty;

        /// <summary>
        /// The videoElements
        /// </summary>
        private List<HtmlElement> videoElements = new List<HtmlElement>();

        /// <summary>
        /// The click handler attached to each video element, kept so that it can be detached
        /// </summary>
        private Dictionary<HtmlElement, EventHandler> videoClickHandlers = new Dictionary<HtmlElement, EventHandler>();

        /// <summary>
        /// Prevents a default instance of the <see cref="HtmlArticle" /> class from being created.
        /// </summary>
        private HtmlArticle()
        {
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="HtmlArticle"/> class.
        /// </summary>
        ~HtmlArticle()
        {
            // Passes false so that no managed object, such as the browser or the executable
            // element, is touched from the finalizer thread.
            this.Dispose(false);
        }

        /// <summary>
        /// Dispose method for that class extends IDispose
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            // Managed cleanup has already run, so the finalizer is no longer needed.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// To create an instance of <see cref="HtmlArticle"/>
        /// </summary>
        /// <param name="browser">The browser.</param>
        /// <returns>an instance of <see cref="HtmlArticle"/></returns>
        internal static HtmlArticle CreateArticle(WebBrowser browser)
        {
            // The constructor is private, so this factory is the only way to get an instance, and
            // every instance is subscribed to DocumentCompleted through Init.
            HtmlArticle article = new HtmlArticle();
            article.Init(browser);
            return article;
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls, or a finalizer running after an explicit Dispose, do nothing.
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                // Unsubscribes before dropping the reference, so a later page load in the same
                // browser no longer runs this article's injection code.
                this.webBrowser.DocumentCompleted -= this.WebBrowser_DocumentCompleted;
                this.webBrowser = null;
                // Deleting the stylesheet is wrapped so that a locked or missing file is only
                // logged and the rest of Dispose still runs.
                Tryblock.Run(() =>
                {
                    this.DeleteTempCss();
                },
                LogManager.Logger,
                ex =>
                {
                    LogManager.Logger.Error("When try to delete the temporary CSS file:" + ex.Message);
                });

                if (this.executablElement != null)
                {
                    this.executablElement.Dispose();
                    this.executablElement = null;
                }
            }

            this.disposed = true;
        }

        /// <summary>
        /// Initializes the specified browser.
        /// </summary>
        /// <param name="browser">The browser.</param>
        private void Init(WebBrowser browser)
        {
            this.webBrowser = browser;
            this.webBrowser.DocumentCompleted += this.WebBrowser_DocumentCompleted;
        }

        /// <summary>
        /// To verify whether the JQ Library is existing
        /// </summary>
        /// <returns>Result about whether JQ Library is existing</returns>
        private bool IsJQLibraryInclusive()
        {
            // The scan looks only at src, so inline scripts or any other jQuery file name do not
            // count, and InjectPrerequisite then adds the bundled copy.
            foreach (object element in this.webBrowser.Document.GetElementsByTagName("script"))
            {
                IHTMLScriptElement script = (IHTMLScriptElement)((HtmlElement)element).DomElement;
                if (script != null && script.src.Contains("jquery-2.1.1.js"))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// To inject the JQ library
        /// </summary>
        private void InjectJQScriptLink()
        {
            // Asset paths resolve against the article's own URL and climb four directories to the
            // shared Assets folder.
            this.InjectJsLibrary(@"../../../../Assets/jquery-2.1.1.js");
        }

        /// <summary>
        /// To add an underscore library
        /// </summary>
        private void InjectUnderscoreLink()
        {
            this.InjectJsLibrary(@"../../../../Assets/underscore.js");
        }

        /// <summary>
        /// To inject the nice scroll
        /// </summary>
        private void InjectNiceScrollLink()
        {
            this.InjectJsLibrary(@"../../../../Assets/jquery.nicescroll.js");
        }

        /// <summary>
        /// To copy the article template css to the temporary css
        /// To add link to the document
        /// To disable the css of the document
        /// </summary>
        private void OverwriteArticleCss()
        {
            // The LocalPath of about:blank is "blank", and there is no article folder to resolve
            // paths against.
            if (this.webBrowser.Url.LocalPath.Equals("blank"))
            {
                return;
            }

            // Source template that the temporary copy is built from, found relative to the loaded
            // article's directory.
            string articleTempCssPath = Path.Combine(Path.GetDirectoryName(this.webBrowser.Url.LocalPath), "..\\..\\..\\..\\Assets\\article_template.CSS");

            // The rewritten copy is generated only once and reused while it exists; DeleteTempCss
            // removes it on Dispose, and the next load then regenerates it.
            if (!File.Exists(this.temporaryCSS))
            {
                string css = string.Empty;
                using (StreamReader reader = File.OpenText(articleTempCssPath))
                {
                    css = reader.ReadToEnd();
                }

                // All four weights of the named family are replaced with the system message font,
                // so every weight falls back to the same installed family.
                css = css.Replace("Museo Sans For Torritix 100", SystemFonts.MessageFontFamily.Source);
                css = css.Replace("Museo Sans For Torritix 300", SystemFonts.MessageFontFamily.Source);
                css = css.Replace("Museo Sans For Torritix 500", SystemFonts.MessageFontFamily.Source);
                css = css.Replace("Museo Sans For Torritix 700", SystemFonts.MessageFontFamily.Source);

                using (StreamWriter w = File.CreateText(this.temporaryCSS))
                {
                    w.Write(css);
                }
            }

            IHTMLDocument2 doc = this.webBrowser.Document.DomDocument as IHTMLDocument2;
            if (doc != null)
            {
                // This relative URL points at the same file as temporaryCSS, which
                // InjectPrerequisite builds with the same four-level climb into Assets. The index
                // 0 is the insertion position in the document's stylesheet collection.
                doc.createStyleSheet("../../../../Assets/article_temp.CSS", 0);
            }

            HtmlElementCollection links = this.webBrowser.Document.GetElementsByTagName("link");

            // Only the first link that mentions article.css in either case is disabled, and the
            // loop stops there; other links stay active.
            for (int c = 0; c < links.Count; c++)
            {
                HtmlElement linkTag = links[c];

                if (linkTag.OuterHtml.Contains("article.css") || linkTag.OuterHtml.Contains("article.CSS"))
                {
                    linkTag.Enabled = false;
                    return;
                }
            }
        }

        /// <summary>
        /// To Inject the library with the java script file.
        /// </summary>
        /// <param name="javascriptLink">The javascript link.</param>
        private void InjectJsLibrary(string javascriptLink)
        {
            // Every injected script goes into the first head element, after whatever the page
            // already declares.
            HtmlElement head = this.webBrowser.Document.GetElementsByTagName("head")[0];
            HtmlElement scriptTag = this.webBrowser.Document.CreateElement("script");
            ((IHTMLScriptElement)scriptTag.DomElement).src = javascriptLink;
            head.AppendChild(scriptTag);
        }

        /// <summary>
        /// To Inject OOYALA player script link.
        /// </summary>
        private void InjectOOYALAPlayerScriptLink()
        {
            // The format fills the asset name into the pattern, so the script loaded is
            // Assets/YOUR_OOYALA_PLAYER_ID.js next to the other bundled libraries.
            string customJSPath = @"../../../../Assets/{0}.js";
            string decodeString = "YOUR_OOYALA_PLAYER_ID";
            this.InjectJsLibrary(string.Format(customJSPath, decodeString));
        }

        /// <summary>
        /// To Inject the Custom Modules
        /// </summary>
        private void InjectCustomModules()
        {
            string customJSPath = @"../../../../Assets/customToggleModule.js";
            this.InjectJsLibrary(customJSPath);
        }

        /// <summary>
        /// To Inject predefined style and script
        /// </summary>
        private void InjectPredefinedStyleAndScript()
        {
            PresentationSource source = PresentationSource.FromVisual(System.Windows.Application.Current.MainWindow);
            HtmlElement head = this.webBrowser.Document.GetElementsByTagName("head")[0];
            // The script body is set as inline text, so playOO, playYT, PlayerInitialization,
            // InitVideoShield, ParseEC and ParseYTVID become global page functions that
            // InvokeScript can call by name.
            HtmlElement scriptTag = this.webBrowser.Document.CreateElement("script");
            ((IHTMLScriptElement)scriptTag.DomElement).text = ScriptToBeInjected;
            head.AppendChild(scriptTag);
        }

        /// <summary>
        /// To inject prerequisite and refine the environment of article
        /// </summary>
        private void InjectPrerequisite()
        {
            // jQuery goes in first because the inline player script and the other modules call $.
            if (!this.IsJQLibraryInclusive())
            {
                this.InjectJQScriptLink();
            }

            this.InjectUnderscoreLink();

            this.InjectOOYALAPlayerScriptLink();

            this.InjectCustomModules();

            string stringCulture = Thread.CurrentThread.CurrentUICulture.Name;

            // The path must be set here, before OverwriteArticleCss reads it and before
            // DeleteTempCss can find anything to delete. For other languages the path is set but
            // no file is written, so the delete finds nothing.
            this.temporaryCSS = Path.Combine(Path.GetDirectoryName(this.webBrowser.Url.LocalPath), @"..\..\..\..\Assets\article_temp.CSS");

            string languageName;
            string regionName;
            LocalizationUtil.ParseUICultureName(stringCulture, out languageName, out regionName, true);
            // Only a parsed language of exactly "ja" or "zh" triggers the stylesheet rewrite.
            if (languageName == "ja" || languageName == "zh")
            {
                this.OverwriteArticleCss();
            }
        }

        /// <summary>
        /// To Initialize video cover
        /// </summary>
        private void InitVideoCover()
        {
            // Calls InitVideoShield from the inline script, so it works only after
            // InjectPredefinedStyleAndScript has added that script.
            this.webBrowser.Document.InvokeScript("InitVideoShield");
        }

        /// <summary>
        /// To update the video elements.
        /// To update sequence: 
        ///     Firstly, check whether the ID is "VideoShield"
        ///     Secondly, if not, check whether the attr class name is "VideoShield"
        /// </summary>
        private void UpdateVideoElement()
        {
            // Drops the covers tracked for the previous page before collecting those of the page
            // that just loaded.
            if (this.videoElements.Count > 0)
            {
                foreach (HtmlElement ele in this.videoElements)
                {
                    ele.DetachEventHandler("onclick", this.videoClickHandlers[ele]);
                }

                this.videoElements.Clear();
                this.videoClickHandlers.Clear();
            }

            // A single element with id "VideoShield" takes priority; the class-based search runs
            // only when no such element exists.
            HtmlElement element = this.webBrowser.Document.GetElementById("VideoShield");
            if (element != null)
            {
                this.videoElements.Add(element);
                this.videoClickHandlers[element] = (sender1, e1) =>
                {
                    this.PlayerCover_Click(element, EventArgs.Empty);
                };
                element.AttachEventHandler("onclick", this.videoClickHandlers[element]);
            }
            else
            {
                // Matching images get ids VideoShield0, VideoShield1 and so on in document order.
                // PlayerInitialization later names the player div "player" plus that id, such as
                // playerVideoShield0.
                int coverIndex = 0;
                foreach (HtmlElement ele in this.webBrowser.Document.GetElementsByTagName("img"))
                {
                    // This is a substring test on the class attribute, so a class list such as
                    // "cover VideoShield" also matches.
                    if (ele.GetAttribute("className").Contains("VideoShield"))
                    {
                        ele.SetAttribute("id", StringUtil.Format("VideoShield{0}", coverIndex));
                        // Each iteration's lambda captures its own ele, so every click handler
                        // passes the image that was clicked to PlayerCover_Click.
                        this.videoClickHandlers[ele] = (sender1, e1) =>
                        {
                            this.PlayerCover_Click(ele, EventArgs.Empty);
                        };
                        ele.AttachEventHandler("onclick", this.videoClickHandlers[ele]);
                        this.videoElements.Add(ele);
                        coverIndex++;
                        LogManager.Logger.Debug(StringUtil.Format("UpdateVideoElement RunInApp element html : {0}", ele.OuterHtml));
                    }
                }
            }
        }

        /// <summary>
        /// Handles the Click event of the PlayerCover control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void PlayerCover_Click(object sender, EventArgs e)
        {
            // Any exception from the network check or the script call is logged instead of
            // escaping into the browser's event dispatch.
            Tryblock.Run(
            () =>
            {
                // With no network the click is silently ignored and the cover stays visible.
                if (LearningCenterApp.Utils.Utils.CheckNetworkStatus())
                {
                    this.PlayVideo(sender as HtmlElement);
                }
            },
            LogManager.Logger,
            ex =>
            {
                LogManager.Logger.Error("PlayerCover_Click error : " + ex.Message);
            });
        }

        /// <summary>
        /// To play the video
        /// </summary>
        /// <param name="ele">The web browser element which needs to play.</param>
        private void PlayVideo(HtmlElement ele)
        {
            // By default playOO receives only the cover's DOM element. It destroys any current
            // player, shows all covers again, creates a player div beside the clicked cover and
            // plays the 32 characters that follow "ec=" in the cover's videosrc attribute.
            object[] parameter = new object[] { ele.DomElement };
            string js = "playOO";
            // isYoutubeArticle is set by InitForYoutube on the last load, so the choice between
            // players is made per page and not per cover.
            if (this.isYoutubeArticle)
            {
                js = "playYT";
                string stringCulture = Thread.CurrentThread.CurrentUICulture.Name;
                string languageName;
                string regionName;
                LocalizationUtil.ParseUICultureName(stringCulture, out languageName, out regionName, true);
                // A parsed language name longer than two characters keeps only its first two, for
                // example "abcd" becomes "ab".
                if (languageName.Length > 2)
                {
                    languageName = languageName.Substring(0, 2);
                }

                // playYT passes this code as both the player's interface language and its
                // preferred caption language. It waits 1000 ms before building the YT.Player from
                // the text after "Youtube:" in videosrc.
                parameter = new object[] { ele.DomElement, languageName };
            }

            this.webBrowser.Document.InvokeScript(js, parameter);
        }

        /// <summary>
        /// To update the executable element
        /// To update sequence: 
        ///     Firstly, check whether the ID is "RunApp"
        ///     Secondly, if not, check whether the attr class name is "RunInApp"
        /// </summary>
        private void UpdateExecableElement()
        {
            // Each page load replaces the previous executable element, so its disposal runs first.
            if (this.executablElement != null)
            {
                this.executablElement.Dispose();
                this.executablElement = null;
            }

            List<HtmlElement> all = new List<HtmlElement>();
            // An element with id "RunApp" wins; otherwise every body element whose class is
            // exactly "RunInApp" is collected. This is an exact match, unlike the substring test
            // used for video covers.
            HtmlElement element = this.webBrowser.Document.GetElementById("RunApp");
            if (element != null)
            {
                all.Add(element);
            }
            else
            {
                foreach (HtmlElement htmlElement in this.webBrowser.Document.Body.All)
                {
                    if (htmlElement.GetAttribute("className").ToString() == "RunInApp")
                    {
                        all.Add(htmlElement);
                    }
                }
            }

            // The element is created even when nothing matched, so it is built from an empty list
            // in that case.
            this.executablElement = new HtmlExecutableElement(all);
            this.executablElement.InitializeElement();
        }

        /// <summary>
        /// Handles the DocumentCompleted event of the WebBrowser control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="WebBrowserDocumentCompletedEventArgs"/> instance containing the event data.</param>
        private void WebBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            Tryblock.Run(
            () =>
            {
                // The handler can fire for completions other than the browser's current page, such
                // as frames. Only the event whose URL equals the browser's URL, with "%26" turned
                // back into "&", is handled, so the injection runs once per page.
                if (!this.webBrowser.Url.ToString().Replace("%26", "&").Equals(e.Url.ToString()))
                {
                    return;
                }

                // Libraries and the stylesheet go in before the inline script that depends on
                // them.
                this.InjectPrerequisite();

                this.InjectPredefinedStyleAndScript();

                // Cover set-up and element scanning need the inline script and the finished DOM
                // from the steps above.
                this.InitVideoCover();

                this.UpdateVideoElement();

                this.UpdateExecableElement();

                // Runs after UpdateVideoElement because it inspects the covers just collected; it
                // also sets the flag that PlayVideo reads on later clicks.
                this.InitForYoutube();

                // The page is saved last, so the file includes everything injected above.
                if (this.IsHtmlDebugMod())
                {
                    this.OutputHtml();
                }

                if (this.webBrowser.Document != null)
                {
                    this.webBrowser.Document.Focus();
                }
            },
            LogManager.Logger,
            ex =>
            {
                LogManager.Logger.Error("HtmlArticle WebBrowser_DocumentCompleted error : " + ex.Message);
            });
        }

        /// <summary>
        /// To inital datas for the Youtube video
        /// </summary>
        private void InitForYoutube()
        {
            // When a cover points at a YouTube video, the YouTube API script is added so that
            // YT.Player exists by the time a cover is clicked.
            this.isYoutubeArticle = YouTubeVideoArticleUtil.IsYoutubeVideoContained(this.videoElements);
            if (this.isYoutubeArticle)
            {
                this.InjectJsLibrary(YouTubeVideoArticleUtil.YoutubeIframeApiLink);
            }
        }

        /// <summary>
        /// To verify whether the mod is html debug mod
        /// </summary>
        /// <returns>The result about whether the mod is html debug mod</returns>
        private bool IsHtmlDebugMod()
        {
            // The flag starts false and becomes true only if reading the setting succeeds and
            // returns true.
            bool isHtmlDebugMod = false;
            Tryblock.Run(
            () =>
            {
                isHtmlDebugMod = Settings.Default.HtmlDebugMod;
            });
            return isHtmlDebugMod;
        }

        /// <summary>
        /// To delete the temporary CSS
        /// </summary>
        private void DeleteTempCss()
        {
            // The path is empty until InjectPrerequisite has run once, and the file may never have
            // been written for languages other than Japanese and Chinese.
            if (!string.IsNullOrEmpty(this.temporaryCSS) && File.Exists(this.temporaryCSS))
            {
                File.Delete(this.temporaryCSS);
            }
        }

        /// <summary>
        /// To output the html file in the root path
        /// </summary>
        private void OutputHtml()
        {
            // An about:blank page has no article folder to write into.
            if (this.webBrowser.Url.LocalPath.Equals("blank"))
            {
                return;
            }

            LogManager.Logger.Info("OutputHtml LocalPath : " + this.webBrowser.Url.LocalPath);
            HtmlElement html = this.webBrowser.Document.GetElementsByTagName("html")[0];
            // Loaded.htm is written beside the article and overwritten on every load while debug
            // mode is on. It holds the live DOM, so injected scripts and assigned ids are
            // included.
            string loadedHtmlPath = Path.Combine(Path.GetDirectoryName(this.webBrowser.Url.LocalPath), "Loaded.htm");

            using (StreamWriter w = File.CreateText(loadedHtmlPath))
            {
                w.Write(html.OuterHtml);
            }
        }
    }
}
