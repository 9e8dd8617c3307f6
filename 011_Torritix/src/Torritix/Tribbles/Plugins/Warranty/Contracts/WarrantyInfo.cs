/*
 * Data contract for one warranty entry, returned as a collection by WarrantyService.GetWarranties.
 * EndDate is a DateTime while StartDate is a string, so the two need different handling when
 * compared or displayed.
 */
using System;
using System.Runtime.Serialization;

namespace Torritix.Tribbles.Plugins.Warranty.Contracts
{
    [DataContract]
    public class WarrantyInfo
    {
        [DataMember]
        public DateTime EndDate { get; set; }
        [DataMember]
        public string EntitlementType { get; set; }
        [DataMember]
        public string ItemNumber { get; set; }
        [DataMember]
        public string ServiceLevelCode { get; set; }
        [DataMember]
        public string ServiceLevelGroup { get; set; }
        [DataMember]
        public string ServiceLevelDescription { get; set; }
        [DataMember]
        public string StartDate { get; set; }
    }
}
