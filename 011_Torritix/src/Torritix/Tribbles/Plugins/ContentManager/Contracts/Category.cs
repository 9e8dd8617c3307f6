/*
 * Data contract for a help category holding its Articles, returned by GetCategories and
 * GetCategory. CompareTo orders categories by Index alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Torritix.Tribbles.Plugins.ContentManager.Contracts
{
    [DataContract]
    public class Category:IComparable<Category>
    {
        [DataMember]
        public string Title { get; set; }
        [DataMember]
        public string Description { get; set; }
        /// <summary>
        /// Lacks DataMember, so it is not serialized and arrives as false on the receiving side.
        /// </summary>
        public bool IsShownInHome { get; set; }
        [DataMember]
        public int Index { get; set; }
        [DataMember]
        public string IconPath { get; set; }
        [DataMember]
        public IList<Article> Articles { get; set; }

        public int CompareTo(Category other)
        {
            if (Index == other.Index) return 0;
            else if (Index > other.Index) return 1;
            else return -1;
        }
    }
}
