using System;

namespace LearningCenterApp.EventArguments
{
    /// <summary>
    /// The search result the user opened.
    /// </summary>
    public class SearchArticleEventArgs : EventArgs
    {
        public string CategoryTitle { get; set; }

        public string ArticleTitle { get; set; }
    }
}
