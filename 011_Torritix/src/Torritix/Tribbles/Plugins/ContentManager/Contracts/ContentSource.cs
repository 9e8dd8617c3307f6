using System.Runtime.Serialization;

namespace Torritix.Tribbles.Plugins.ContentManager.Contracts
{
    [DataContract]
    public class ContentSource
    {
        public string ContentPath
        {
            get;
            set;
        }
    }
}
