/*
 * Data contract grouping the regular Category list with the ActionCategory entries kept as known
 * categories.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Torritix.Tribbles.Plugins.ContentManager.Contracts
{
    [DataContract()]
    public class CategoryConfig
    {
        [DataMember()]
        public IList<Category> CategoryList { get; set; }
        [DataMember()]
        public IList<ActionCategory> KnownCategories { get; set; }
    }
}
