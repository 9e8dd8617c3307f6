/*
 * Data contract holding device identity, registration state, warranties, OS details and image
 * path, which DeviceInfoController builds from live queries or reads back from cached data.
 */
using Torritix.Tribbles.Plugins.SystemInfo;
using Torritix.Tribbles.Plugins.Warranty.Contracts;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Torritix.Client.LearningCenter.UI.Plugins.DeviceInfo.Models
{
    [DataContract]
    public class DeviceInfoModel
    {
        [DataMember]
        public string ComputerName { get; set; }
        [DataMember]
        public String ServiceTag { get; set; }
        [DataMember]
        public String LOB { get; set; }
        [DataMember]
        public string Series { get; set; }
        [DataMember]
        public String ExpressServiceCode { get; set; }
        [DataMember]
        public bool IsUserRegistered { get; set; }
        [DataMember]
        public string RegisteredDate { get; set; }
        [DataMember]
        public bool IsKickStartApplicationInstalled { get; set; }
        [DataMember]
        public DateTime WarrantyExpireDate { get; set; }
        /// <summary>
        /// The backing field, not the Warranties property, carries the DataMember attribute, so
        /// serialization reads and writes the list through this field.
        /// </summary>
        [DataMember]
        private List<WarrantyInfo> warranties = new List<WarrantyInfo>();
        [DataMember]
        public OSInfo OSInfo { get; set; }
        [DataMember]
        public string BeautyShotImagePath { get; set; }
        /// <summary>
        /// Starts as an empty list for newly constructed models; the setter replaces the whole
        /// list, so holders of the old list no longer see later changes.
        /// </summary>
        public List<WarrantyInfo> Warranties
        {
            get { return warranties; }
            set { warranties = value; }
        }
    }
}
