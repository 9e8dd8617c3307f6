using System.Collections.ObjectModel;
using System.Windows.Input;

namespace LearningCenterApp.Models
{
    /// <summary>
    /// One row of the search popup: the article title cut into pieces that match the keyword or not.
    /// </summary>
    public class SearchResultItem
    {
        public SearchResultItem()
        {
            SearchItemSet = new ObservableCollection<SearchItem>();
        }

        public string ItemContentTooltipContent { get; set; }

        public ICommand ListBoxItemClickCommand { get; set; }

        public ObservableCollection<SearchItem> SearchItemSet { get; private set; }
    }

    /// <summary>
    /// A piece of a search result title.
    /// </summary>
    public class SearchItem
    {
        public string Content { get; set; }

        public bool IsKeyword { get; set; }
    }
}
