/*
 * Data contract returned by GetKnownCategory: a title plus the ActionArticle entries listed under
 * it.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Torritix.Tribbles.Plugins.ContentManager.Contracts
{
    [DataContract]
    public class ActionCategory
    {
        [DataMember]
        public string Title { get; set; }
        [DataMember]
        public IList<ActionArticle> CandidateArticles { get; set; }
    }
}
