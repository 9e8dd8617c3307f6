/*
 * Data contract with no members, so it serializes with no data.
 */
using System.Runtime.Serialization;

namespace Torritix.Tribbles.Plugins.ContentManager.Contracts
{
    [DataContract]
    public class MetaData
    {
        
    }
}
