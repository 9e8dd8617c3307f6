/*
 * Drives the search box: typed text becomes a trimmed keyword, and the content manager returns
 * matching articles. Each title is split into highlighted and plain segments for the result popup,
 * and choosing a result raises OnSearchArticleEventHandler with the article and category titles.
 * The commands share searchKeyword, searchedArticles, searchResults and selectedIndex, so a search
 * must fill searchedArticles before an index into it is opened. Keywords that found nothing are
 * remembered, and later keywords starting with one of them skip the query until the text box is
 * cleared. Controls are found by name through the main window, and failed lookups are skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Threading;
using Torritix.Client.LearningCenter.UI.Common;
using Torritix.Tribbles.Plugins.ContentManager.Contracts;
using Torritix.Client.LearningCenter.UI.Plugins.DeviceInfo.Repositories;
using LearningCenterApp.Models;
using LearningCenterApp.Delegate;
using LearningCenterApp.EventArguments;
using LearningCenterApp.Utils.Log;
using LearningCenterApp.Utils;
using Torritix.Client.Framework;
using LearningCenterApp.Properties;
using LearningCenterApp.Enum;
using System.Globalization;



namespace LearningCenterApp.ViewModels
{
    public class SearchViewModel : ViewModelBase
    {
        private string searchKeyword;
        private bool popupIsOpen;
        /// <summary>
        /// Rebuilt on each search and bound to the popup list; NoResultsFoundVisibility is derived
        /// from its count.
        /// </summary>
        private ObservableCollection<SearchResultItem> searchResults = new ObservableCollection<SearchResultItem>();
        /// <summary>
        /// Result of the last query, or null after a failed one. Positions in it are the indexes
        /// used by SelectedIndex and by each result item's click command.
        /// </summary>
        private IEnumerable<Torritix.Tribbles.Plugins.ContentManager.Contracts.Article> searchedArticles;
        /// <summary>
        /// -1 means nothing is selected; opening an article resets it to -1.
        /// </summary>
        private int selectedIndex = -1;
        public event SearchArticleEventHandler OnSearchArticleEventHandler;
        private AlbedexContentManagerUtility contentManagerRepo = new AlbedexContentManagerUtility();
        /// <summary>
        /// Keywords whose query returned nothing. CheckKeyWords uses them as case-insensitive
        /// prefixes, and ClearTextBox empties the list.
        /// </summary>
        private List<string> inValideKeyWords = new List<string>();
        /// <summary>
        /// Paired by position with EscapeArray; both arrays hold 15 entries, and the constructor
        /// zips them into CharactorEscapeMapping. For example, "+" maps to "~pls" and "?" maps to
        /// "~qst".
        /// </summary>
        private static readonly String[] CharactorArray = { "%", "&", "*", "+", ".", "/", ":", "<", ">", "?", "[", "\\", "]", "{", "}"};
        /// <summary>
        /// Several entries are empty, so the matching characters are removed rather than replaced.
        /// </summary>
        private static readonly String[] EscapeArray = { "~pct", "~ampr", "~ast", "~pls", "~prd", "~fdsl", "~col",             "",    "", "~qst",    "", "~bksl",   "",    "",    ""};
        private Dictionary<string, string> CharactorEscapeMapping = new Dictionary<string, string>();
        
        public SearchViewModel()
        {
            SearchIconSource = "pack://application:,,,/Assets/SearchIconActive1.png";
            // Dictionary.Add throws on a duplicate key, so each character may appear only once in
            // CharactorArray.
            for (int i = 0; i < SearchViewModel.CharactorArray.Length; i++)
            {
                CharactorEscapeMapping.Add(SearchViewModel.CharactorArray[i], SearchViewModel.EscapeArray[i]);                
            }
        }

        #region Proerty
        /// <summary>
        /// The setter replaces the collection without notification; the commands and
        /// ParseSearchItem work on the searchResults field.
        /// </summary>
        public ObservableCollection<SearchResultItem> SearchResults
        {
            get { return searchResults; }
            set { searchResults = value; }
        }

        public string SearchIconSource
        {
            get;
            set;
        }

        public string SearchKeyword
        {
            get { return searchKeyword; }
            set
            {
                // Notifies only on change. Code that writes the searchKeyword field directly
                // bypasses this notification.
                if (searchKeyword != value)
                {
                    searchKeyword = value;
                    OnPropertyChanged("SearchKeyword");
                }
            }
        }

        public bool PopupIsOpen
        {
            get { return popupIsOpen; }
            set
            {
                if (popupIsOpen != value)
                {
                    popupIsOpen = value;
                    this.OnPropertyChanged("PopupIsOpen");
                }
            }
        }

        /// <summary>
        /// Written by the result list binding without notification; OpenSearchArticle reads the
        /// backing field.
        /// </summary>
        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                selectedIndex = value;
            }
        }

        /// <summary>
        /// Computed from SearchResults on each read. It has no setter, so PopupSearchResult raises
        /// its change notification after each search.
        /// </summary>
        public Visibility NoResultsFoundVisibility
        {
            get
            {
                if (SearchResults.Count > 0)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        #endregion

        #region Command
        /// <summary>
        /// Search as you type runs only once the trimmed keyword has at least 3 characters. It then
        /// clears old results and queries unless CheckKeyWords rules the keyword out. The popup
        /// opens even when nothing matched, so the no-results text can show.
        /// </summary>
        public ICommand SearchCommand
        {
            get
            {
                return new RelayCommand<String>((p) =>
                {
                    if (KeyWordsSubStrIsEnoughEnOrNot(p))
                    {
                        searchResults.Clear();
                        if (CheckKeyWords())
                        {
                            ParseSearchResults();
                        }
                        PopupSearchResult();
                    }
                });
            }
        }

        /// <summary>
        /// Enter key search accepts any nonempty keyword and moves focus into the result list so
        /// the arrow keys work there. An empty keyword moves focus off the search box instead.
        /// </summary>
        public ICommand SearchCommandForEnter
        {
            get
            {
                return new RelayCommand<String>((p) =>
                {
                    if (KeyWordsSubStrIsEnoughEnOrNot(p, false))
                    {
                        searchResults.Clear();
                        if (CheckKeyWords())
                        {
                            ParseSearchResults();
                        }
                        else
                        {
                            // Sent both when the query found nothing and when the keyword was
                            // skipped because it starts with an earlier failed keyword.
                            TelemetryHelper.AddTelemetry(Resources.SearchNoItemEvent, searchKeyword, AppTelemetryEventObjEnum.CustomEventObj);
                        }
                        PopupSearchResult();
                        UserControl userControl = Application.Current.MainWindow.FindName("searchControl") as UserControl;
                        if (userControl != null)
                        {
                            PopupIsOpen = true;
                            ListBox listBox = userControl.FindName("contentItems") as ListBox;
                            if (listBox != null)
                            {
                                listBox.Focus();
                            }
                        }
                    }
                    else
                    {
                        RemoveFocusFromSearchBox();
                    }
                });
            }
        }

        public ICommand PopupClickCommand
        {
            get
            {
                return new RelayCommand((p) =>
                {
                    UserControl userControl = Application.Current.MainWindow.FindName("searchControl") as UserControl;
                    // Focus moves to the list only while the popup is open.
                    if (userControl != null && PopupIsOpen)
                    {
                        ListBox listBox = userControl.FindName("contentItems") as ListBox;
                        if (listBox != null)
                        {
                            listBox.Focus();
                        }
                    }
                });

            }
        }

        public ICommand ClearCommand
        {
            get
            {
                return new RelayCommand((p) =>
                {
                    // Assigned through the property so the bound text box is notified.
                    SearchKeyword = string.Empty;
                });
            }
        }

        public ICommand SearchHintCommand
        {
            get
            {
                return new RelayCommand<TextBox>((textbox) =>
                {
                    if (textbox != null)
                    {
                        textbox.Focus();
                    }
                });
            }
        }

        public ICommand OnSupportCommand
        {
            get
            {
                // Opens an online search for the current keyword in the browser, closing the popup
                // first.
                return new RelayCommand((p) =>
                {
                    PopupIsOpen = false;
                    string langName;
                    string regionName;
                    LocalizationUtil.ParseUICultureName(System.Threading.Thread.CurrentThread.CurrentUICulture.Name, out langName, out regionName);
                    // The URL template is chosen by language name alone, so each UI language in
                    // use needs an entry. The template is then filled with language, region and
                    // keyword as arguments 0, 1 and 2.
                    string url = LocalizationUtil.OnlineSearchUrlDict[langName];
                    // Special characters are first replaced with their escape tokens, and the
                    // result is then percent-encoded. For example, "a+b?" becomes "a~plsb~qst",
                    // which needs no further encoding.
                    string keywords = Uri.EscapeDataString(ReplaceSpecialCharInKeyWords(SearchKeyword.Trim()));
                    url = string.Format(CultureInfo.CurrentCulture, url, langName, regionName, keywords);

                    // The browser opens only when the network check passes, but telemetry with the
                    // URL is recorded either way.
                    if (Utils.Utils.CheckNetworkStatus())
                    {
                       Utils.Utils.OpenUrlByWebBrowser(url);
                    }
                    LearningCenterApp.Utils.TelemetryHelper.AddTelemetry(string.Format("See more result {0}", url));
                });
            }
        }

        /// <summary>
        /// Applies the mapping one character at a time in CharactorArray order. The tokens contain
        /// only tildes and letters, so no later replacement changes an earlier token. If the run
        /// fails, the keyword is returned with the replacements made so far, because the lambda
        /// assigns to the captured parameter.
        /// </summary>
        public string ReplaceSpecialCharInKeyWords(string keyword)
        {
            LogManager.Logger.Debug("[ReplaceUnNormalCharInKeyWords]: oldKeyword is {0}", keyword);
            Tryblock.Run(() =>
            {
                for (int i = 0; i < SearchViewModel.CharactorArray.Length; i++)
                {
                    keyword = keyword.Replace(SearchViewModel.CharactorArray[i], CharactorEscapeMapping[SearchViewModel.CharactorArray[i]]);
                }
            },
            LogManager.Logger,
            (ex) =>
            {
                LogManager.Logger.Error("[ReplaceUnNormalCharInKeyWords]: Replace unNormal chars in search keyword error");
                LogManager.Logger.Debug("[ReplaceUnNormalCharInKeyWords]:" + ex.Message);
            });
            return keyword;
        }



        public ICommand MoveFocusToArticleList
        {
            get
            {
                return new RelayCommand((p) =>
                {
                    // Acts only when results exist and the popup is open.
                    Tryblock.Run(() =>
                    {
                        if (searchResults.Count > 0 && PopupIsOpen)
                        {
                            UserControl userControl = Application.Current.MainWindow.FindName("searchControl") as UserControl;
                            if (userControl != null)
                            {
                                popupIsOpen = true;
                                ListBox listBox = userControl.FindName("contentItems") as ListBox;
                                if (listBox != null)
                                {
                                    ItemContainerGenerator itemContainerGenerator = listBox.ItemContainerGenerator;
                                    if (itemContainerGenerator != null)
                                    {
                                        // ContainerFromIndex returns null when the first row has
                                        // no generated container yet; in that case nothing is
                                        // selected or focused.
                                        ListBoxItem fistItemListBoxItem = itemContainerGenerator.ContainerFromIndex(0) as ListBoxItem;
                                        if (fistItemListBoxItem != null)
                                        {
                                            fistItemListBoxItem.IsSelected = true;
                                            fistItemListBoxItem.Focus();
                                        }
                                    }
                                }
                            }
                        }
                    }, LogManager.Logger,
                    (ex) =>
                    {
                        LogManager.Logger.Debug("MoveFocusToArticleList exception: " + ex.Message);
                    });
                });
            }
        }

        public ICommand ChangeBackgroundCommand
        {
            get
            {
                return new RelayCommand((p) =>
                {
                    ChangeSearchBoxBackground();
                });
            }
        }

        public ICommand BackDefaultBackgroundCommand
        {
            get
            {
                return new RelayCommand((p) =>
                {
                    BackDefaultSearchBoxBackground();
                });
            }
        }

        public ICommand ListBoxForEnterCommand
        {
            get
            {
                return new RelayCommand((p) =>
                {
                    // Enter inside the list opens the row chosen through SelectedIndex.
                    OpenSearchArticle();
                });
            }
        }
        #endregion


        /// <summary>
        /// Plays the storyboard that restores the search box background; ChangeSearchBoxBackground
        /// plays its counterpart.
        /// </summary>
        public void BackDefaultSearchBoxBackground()
        {
            UserControl userControl = Application.Current.MainWindow.FindName("searchControl") as UserControl;
            if (userControl != null)
            {
                Storyboard changeSB = userControl.FindResource("ChangeBackSearchBoxBackgroundSB") as Storyboard;
                if (changeSB != null)
                {
                    changeSB.Begin();
                }
            }
        }

        /// <summary>
        /// Opens the article at selectedIndex as set by the list binding. The event and its
        /// telemetry fire only when a handler is subscribed. Whenever a row was selected, the popup
        /// closes, the selection resets to -1 and the text box and failed-keyword cache are
        /// cleared, even if the index was out of range.
        /// </summary>
        public void OpenSearchArticle()
        {
            if (searchedArticles != null)
            {
                if (selectedIndex >= 0 && selectedIndex < searchedArticles.ToList().Count)
                {
                    String articleTitle = searchedArticles.ToList()[selectedIndex].Title;
                    String categoryTitle = GetCategoryTitle(selectedIndex);

                    if (OnSearchArticleEventHandler != null)
                    {
                        SendTelemetryEvent(articleTitle);
                        OnSearchArticleEventHandler(null, new SearchArticleEventArgs()
                        {
                            CategoryTitle = categoryTitle,
                            ArticleTitle = articleTitle
                        });
                    }
                }
            }
            

            if (selectedIndex != -1)
            {
                PopupIsOpen = false;
                selectedIndex = -1;
                ClearTextBox();
            }  
        }

        /// <summary>
        /// Click path from a result item, with the index taken from the item's creation order.
        /// Unlike the parameterless overload, it always closes the popup and resets the selection.
        /// The item's click command calls ClearTextBox afterwards.
        /// </summary>
        public void OpenSearchArticle(int index)
        {
            selectedIndex = index;
            
            if (searchedArticles != null)
            {
                if (selectedIndex >= 0 && selectedIndex < searchedArticles.ToList().Count)
                {
                    String articleTitle = searchedArticles.ToList()[selectedIndex].Title;
                    String categoryTitle = GetCategoryTitle(selectedIndex);
                    
                    if (OnSearchArticleEventHandler != null)
                    {
                        SendTelemetryEvent(articleTitle);
                        OnSearchArticleEventHandler(null, new SearchArticleEventArgs()
                        {
                            CategoryTitle = categoryTitle,
                            ArticleTitle = articleTitle
                        });
                    }
                }
            }

            PopupIsOpen = false;
            selectedIndex = -1;
            
        }

        public void ClearTextBox()
        {
            UserControl userControl = Application.Current.MainWindow.FindName("searchControl") as UserControl;
            if (userControl != null)
            {
                TextBox textbox = userControl.FindName("textSearch") as TextBox;
                if (textbox != null)
                {
                    textbox.Clear();
                }
            }
            // Emptying the cache lets the next search query keywords that failed before.
            inValideKeyWords.Clear();
        }

        public void RemoveFocusFromSearchBox()
        {
            // Focusing the window logo pulls keyboard focus out of the search text box.
            Image windowLogo = Application.Current.MainWindow.FindName("WindowLogo") as Image;
            if (windowLogo != null)
            {
                windowLogo.Focus();
            }
        }

        

        private void ChangeSearchBoxBackground()
        {
            UserControl userControl = Application.Current.MainWindow.FindName("searchControl") as UserControl;
            if (userControl != null)
            {
                Storyboard changeSB = userControl.FindResource("ChangeSearchBoxBackgroundSB") as Storyboard;
                if (changeSB != null)
                {
                    changeSB.Begin();
                }
            }
        }


        private void GetArticlesAccordingKeyWords()
        {
            Tryblock.Run(() =>
            {
                // On failure, searchedArticles becomes null, which CheckKeyWords treats as no
                // results.
                searchedArticles = contentManagerRepo.ArticleSearch(searchKeyword);
            }, LogManager.Logger,
            (ex) =>
            {
                LogManager.Logger.Debug("[GetArticlesAccordingKeyWords]:" + ex);
                searchedArticles = null;
            });
        }

        private void ParseSearchResults()
        {
            Tryblock.Run(() =>
            {
                // Incremented for every article, even those ParseSearchItem skips, so each item's
                // click command opens the article at its own position in searchedArticles.
                int index = 0;
                foreach (Torritix.Tribbles.Plugins.ContentManager.Contracts.Article article in searchedArticles)
                {
                    ParseSearchItem(article.Title, searchKeyword, index++);
                }
            },
            LogManager.Logger,
            (ex) =>
            {
                LogManager.Logger.Error("Search Article Error, Keyword is " + SearchKeyword + " Exception is " + ex.Message);
            });
        }

        /// <summary>
        /// Splits one article title into segments for highlighting. Each case-insensitive match of
        /// the keyword is extended to the next space so the whole word is marked as keyword, and
        /// text between matches stays plain. For example, title "Change power plan" with keyword
        /// "pow" matches at 7 and finds the next space at 12. That yields "Change " plain, "power"
        /// keyword and " plan" plain. A null or empty title or keyword adds no result item.
        /// </summary>
        private void ParseSearchItem(string searchedItem, string keyword, int index)
        {
            if (string.IsNullOrEmpty(searchedItem) || string.IsNullOrEmpty(keyword))
            {
                return;
            }

            int keyword_pos = 0;
            int searchword_subpos = 0;
            int searchedItemLength = searchedItem.Length;
            SearchResultItem searchResultItem = new SearchResultItem();
            searchResultItem.ItemContentTooltipContent = searchedItem;
            searchResultItem.ListBoxItemClickCommand = new RelayCommand((p) =>
            {   
                OpenSearchArticle(index);
                ClearTextBox();
            });
            while (keyword_pos < searchedItemLength)
            {
                // Searches from keyword_pos, which after a match sits one past the space that
                // ended the highlighted word.
                keyword_pos = searchedItem.IndexOf(keyword, keyword_pos, StringComparison.OrdinalIgnoreCase);

                if (keyword_pos != -1)
                {
                    //find keyword in searched item
                    //add the part before the keyword
                    if (keyword_pos > searchword_subpos)
                    {
                        searchResultItem.SearchItemSet.Add(new SearchItem()
                        {
                            Content = searchedItem.Substring(searchword_subpos, keyword_pos - searchword_subpos),
                            IsKeyword = false
                        });
                    }

                    // End of the highlighted word: the first space after the matched keyword.
                    searchword_subpos = searchedItem.IndexOf(' ', keyword_pos + keyword.Length);

                    if (searchword_subpos != -1)
                    {
                        searchResultItem.SearchItemSet.Add(new SearchItem()
                        {
                            Content = searchedItem.Substring(keyword_pos, searchword_subpos - keyword_pos),
                            IsKeyword = true
                        });

                        // Moves past the space. searchword_subpos still points at the space, so it
                        // becomes the first character of the next plain segment.
                        keyword_pos = searchword_subpos + 1;
                    }
                    else
                    {
                        searchResultItem.SearchItemSet.Add(new SearchItem()
                        {
                            Content = searchedItem.Substring(keyword_pos),
                            IsKeyword = true
                        });
                        // No space follows the match, so the rest of the title is highlighted and
                        // parsing ends.
                        break;
                    }
                }
                else
                {
                    // No further match: the remainder from the last word end is added as plain
                    // text.
                    searchResultItem.SearchItemSet.Add(new SearchItem()
                    {
                        Content = searchedItem.Substring(searchword_subpos),
                        IsKeyword = false
                    });
                    break;
                }
            }
            searchResults.Add(searchResultItem);
        }

        /// <summary>
        /// Looks up the category of the article at the given position through the content manager.
        /// Indexes that fail the range check return an empty title with a warning. A null category
        /// or a failed lookup also leaves the title empty.
        /// </summary>
        private String GetCategoryTitle(int curArticleIndex)
        { 
            if(curArticleIndex < 0 || curArticleIndex > searchedArticles.Count())
            {
                LogManager.Logger.Warning("[Search Article] The search article is null");
                return string.Empty;
            }

            String categoryTitle = string.Empty;
            Tryblock.Run(() =>
            {
                Category category = contentManagerRepo.GetCategory(searchedArticles.ToList()[curArticleIndex]);
                if (category != null)
                {
                    categoryTitle = category.Title;
                }
            }, LogManager.Logger,
            (ex) =>
            {
                LogManager.Logger.Error("[Search Article] Get category title from article title error, exception is " + ex.Message);
            });

            return categoryTitle;
        }

        private void InformUIToRetrieveModel()
        {
            OnPropertyChanged("NoResultsFoundVisibility");
        }

        /// <summary>
        /// Opens the popup, then raises the NoResultsFoundVisibility notification through the
        /// current thread's dispatcher. Invoke on that dispatcher runs synchronously, so the
        /// visibility is refreshed before the command returns.
        /// </summary>
        private void PopupSearchResult()
        {
            Tryblock.Run(() =>
            {
                this.PopupIsOpen = true;
                Dispatcher.CurrentDispatcher.Invoke(new Action(InformUIToRetrieveModel));
            },
            LogManager.Logger,
            (ex) =>
            {
                LogManager.Logger.Debug("[PopupSearchResult]:" + ex);
            });
        }

        /// <summary>
        /// Writes the trimmed input straight into the searchKeyword field without notification;
        /// null or empty input keeps the previous keyword. With enough true, the keyword needs at
        /// least 3 characters, otherwise the popup closes and false is returned. For example, "  ab
        /// " trims to "ab" and fails. With enough false, any nonempty keyword passes.
        /// </summary>
        private bool KeyWordsSubStrIsEnoughEnOrNot(String inputKeyWords, bool enough = true)
        {
            if (!string.IsNullOrEmpty(inputKeyWords))
            {
                searchKeyword = inputKeyWords.Trim();
            }
            if (enough)
            {
                if (!string.IsNullOrEmpty(SearchKeyword))
                {
                    if (searchKeyword.Length >= 3)
                    {
                        return true;
                    }
                }
                this.PopupIsOpen = false;
                return false;
            }

            if (!string.IsNullOrEmpty(SearchKeyword))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns false without querying when the keyword starts with a keyword that already found
        /// nothing; after "xyz" fails, "xyzw" is skipped. Otherwise it runs the query and records
        /// the keyword as failed when the result is null or empty.
        /// </summary>
        private bool CheckKeyWords()
        {
            if (inValideKeyWords.Count > 0)
            {
                foreach (string invalidKeyword in inValideKeyWords)
                {
                    if (invalidKeyword.Length <= searchKeyword.Length)
                    {
                        // Compares the keyword's prefix of the same length as the failed keyword,
                        // with both sides lowercased.
                        if (searchKeyword.Substring(0, invalidKeyword.Length).ToLower().Equals(invalidKeyword.ToLower()))
                        {
                            return false;
                        }
                    }
                }
            }
            GetArticlesAccordingKeyWords();
            if ((searchedArticles == null) || (searchedArticles.Count() == 0))
            {
                inValideKeyWords.Add(searchKeyword);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sets the article page's SentTelemetryEvent flag, then records the opened article's path
        /// under a search source. The path is looked up by title through the main window's view
        /// model. Nothing happens if the main window or its data context is of another type.
        /// </summary>
        private void SendTelemetryEvent(String articleTitle)
        {
            MainwindowReplacement mainWin = Application.Current.MainWindow as MainwindowReplacement;
            if (mainWin != null)
            {
                MainWindowViewModel vm = mainWin.DataContext as MainWindowViewModel;

                if (vm != null)
                {
                    vm.ArticlePageViewModel.SentTelemetryEvent = true;
                    LearningCenterApp.Utils.TelemetryHelper.AddTelemetry(vm.GetArticlePathByTitle(articleTitle), "search");
                }
            }
        }

    }
}
