/*
 * Data contract whose only serialized member is a content path string.
 */
using System.Runtime.Serialization;

namespace Torritix.Tribbles.Plugins.ContentManager.Contracts
{
    [DataContract]
    public class ContentSource
    {
        [DataMember]
        public string ContentPath
        {
            get;
            set;
        }
    }
}
