/*
 * Serializable WCF data contract for one entry in an ActionCategory's CandidateArticles list. All
 * five properties are DataMembers and cross the service boundary.
 */
using System;
using System.Runtime.Serialization;

namespace Torritix.Tribbles.Plugins.ContentManager.Contracts
{
    [DataContract]
    public class ActionArticle
    {
        [DataMember]
        public int Index { get; set; }
        [DataMember]
        public string Title { get; set; }
        [DataMember]
        public string ActionText { get; set; }
        [DataMember]
        public string RefArticle { get; set; }
        [DataMember]
        public string ActionIco { get; set; }
    }
}
