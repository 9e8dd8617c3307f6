/*
 * Data contract for one help article, returned by ArticleSearch and GetArticle and listed inside
 * Category.Articles. CompareTo orders articles by Priority alone.
 */
using System;
using System.Runtime.Serialization;

namespace Torritix.Tribbles.Plugins.ContentManager.Contracts
{
    [DataContract]
    public class Article:IComparable<Article>
    {
        [DataMember]
        public string Title { get; set; }
        [DataMember]
        public string ContentPath { get; set; }
        [DataMember]
        public string Keywords { get; set; }
        [DataMember]
        public int Priority { get; set; }
        [DataMember]
        public ContentLocationType LocationType { get; set; }
        [DataMember]
        public string ArticleForLob { get; set; }

        /// <summary>
        /// Sorting ascending puts Priority 1 before 5, and equal priorities compare as 0 whatever
        /// the titles. A null other throws.
        /// </summary>
        public int CompareTo(Article other)
        {
            if (Priority == other.Priority) return 0;
            else if (Priority > other.Priority) return 1;
            else return -1;
        }
    }
}
