/*
 * Result of WarrantyService.GetRegistrationInfo. The registration date travels as a string, not a
 * DateTime.
 */
using System.Runtime.Serialization;

namespace Torritix.Tribbles.Plugins.Warranty.Contracts
{
    [DataContract]
    public class RegistrationInfo
    {
        [DataMember]
        public bool IsRegistered { get; set; }
        [DataMember]
        public string RegisteredDate { get; set; }
    }
}
