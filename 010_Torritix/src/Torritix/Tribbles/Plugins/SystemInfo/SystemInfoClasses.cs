/*
 * Defines data contracts that carry machine details: BIOS, CPU, disks with their partitions,
 * graphics, network interfaces, OS, RAM, installed software and a LobInfo string. SummaryInfo
 * gathers selected values into one object. The types hold data only, and nothing here reads the
 * system. Because each type is a DataContract, only members marked DataMember are serialized.
 * DiskInfo and SummaryInfo start their lists empty, while PhysicalRamInfo leaves RamList null
 * until it is set.
 */
using System.ServiceModel;
using Torritix.Tribbles.Plugins.SystemInfo.Contracts;
using System.Collections.Generic;
using System;

namespace Torritix.Tribbles.Plugins.SystemInfo
{
    #region SoftwareInfo Classes

    /// <summary>
    /// ReleaseDate is a string, not a DateTime, so the contract keeps whatever text it is given and
    /// no date parsing happens here.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class BiosInfo
    {
        [System.Runtime.Serialization.DataMember]
        public string Version { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string SMBiosVersion { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string Manufacturer { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string ReleaseDate { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string BiosID { get; set; }
    }

    /// <summary>
    /// SummaryInfo keeps a list of these rather than a single one, so more than one CPU entry can
    /// be reported.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class CpuInfo
    {
        [System.Runtime.Serialization.DataMember]
        public string Manufacturer { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string Platform { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int ClockSpeed { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int CoreNumber { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int L2CacheSize { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int L3CacheSize { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string Name { get; set; }
    }

    [System.Runtime.Serialization.DataContract]
    public class DiskInfo
    {
        /// <summary>
        /// Starts as an empty list, so callers can Add without a null check. The setter can still
        /// replace it, including with null. DataContractSerializer skips field initializers, so a
        /// deserialized instance has a list only if the message carried one.
        /// </summary>
        private List<PartitionInfo> partitionList = new List<PartitionInfo>();
        [System.Runtime.Serialization.DataMember]
        public List<PartitionInfo> PartitionList
        {
            get { return partitionList; }
            set { partitionList = value; }
        }
        [System.Runtime.Serialization.DataMember]
        public string Manufacturer { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string Model { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string SerialNumber { get; set; }
        /// <summary>
        /// Capacity, UsedSpace and FreeSpace are long, so values past 2^31 fit.
        /// PhysicalCapacityInGB is a separate int.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public long Capacity { get; set; }
        [System.Runtime.Serialization.DataMember]
        public long UsedSpace { get; set; }
        [System.Runtime.Serialization.DataMember]
        public long FreeSpace { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int PhysicalCapacityInGB { get; set; }
        /// <summary>
        /// MediaType and BusType are strings here, while PhysicalDriveInfo keeps typed values and
        /// exposes their ToString text as MediaTypeName and BusTypeName.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public string MediaType { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string BusType { get; set; }
        [System.Runtime.Serialization.DataMember]
        public long SpindleSpeed { get; set; }
    }

    /// <summary>
    /// Resolution is one string rather than separate width and height numbers, so its format
    /// depends on whoever fills it.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class GraphicsInfo
    {
        [System.Runtime.Serialization.DataMember]
        public string Manufacturer { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string Model { get; set; }
        [System.Runtime.Serialization.DataMember]
        public long MemorySize { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int ColorDepth { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string Resolution { get; set; }
    }

    /// <summary>
    /// Wraps a single string as its own contract.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class LobInfo
    {
        [System.Runtime.Serialization.DataMember]
        public string Lob { get; set; }
    }

    /// <summary>
    /// Connected and CurrentConnected are two independent flags, and no code here links them.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class NicInfo
    {
        [System.Runtime.Serialization.DataMember]
        public string InterfaceName { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string InterfaceType { get; set; }
        [System.Runtime.Serialization.DataMember]
        public bool Connected { get; set; }
        [System.Runtime.Serialization.DataMember]
        public bool CurrentConnected { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string Proxy { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string SSId { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string Bandwidth { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string AuthProtocol { get; set; }
    }

    /// <summary>
    /// OOBECompleteDate is a non-nullable DateTime, so an unset value serializes as
    /// DateTime.MinValue.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class OSInfo
    {
        [System.Runtime.Serialization.DataMember]
        public string Name { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string Version { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string BuildNumber { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string Architecture { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string ServicePackVersion { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string SerialNumber { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string Locale { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string OSLanguage { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string MUILanguage { get; set; }
        [System.Runtime.Serialization.DataMember]
        public DateTime OOBECompleteDate { get; set; }
    }

    /// <summary>
    /// Each PartitionInfo is one entry of DiskInfo.PartitionList. Used and Free are longs, and no
    /// total field is kept here.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class PartitionInfo
    {
        [System.Runtime.Serialization.DataMember]
        public string Drive { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string Format { get; set; }
        [System.Runtime.Serialization.DataMember]
        public long Used { get; set; }
        [System.Runtime.Serialization.DataMember]
        public long Free { get; set; }
    }

    /// <summary>
    /// RamList has no initializer, so it is null until assigned, unlike the lists of DiskInfo and
    /// SummaryInfo. Each RamInfo in it carries its own BankNumber.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class PhysicalRamInfo
    {
        [System.Runtime.Serialization.DataMember]
        public int TotalPhysicalCapacityInGb { get; set; }

        [System.Runtime.Serialization.DataMember]
        public List<RamInfo> RamList { get; set; }
    }

    /// <summary>
    /// InstallDate is nullable, so a missing date stays null instead of becoming DateTime.MinValue,
    /// while LastTimeUsed is kept as text.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class SoftwareItem
    {
        [System.Runtime.Serialization.DataMember]
        public string ApplicationName
        { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string VendorName
        { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string Version
        { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string BuildNumber
        { get; set; }

        [System.Runtime.Serialization.DataMember]
        public DateTime? InstallDate
        { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string LastTimeUsed
        { get; set; }
    }

    /// <summary>
    /// Brings values that also appear in the other contracts, such as OSLanguage, MUILanguage,
    /// BiosID and OOBECompleteDate, into one object. Types differ in places: RamSize is a double
    /// while TotalSystemMemory is an int, and DiskSize is a string.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class SummaryInfo
    {
        /// <summary>
        /// Same pattern as DiskInfo.PartitionList: the list is empty on construction and can be
        /// replaced through the setter.
        /// </summary>
        private List<CpuInfo> cpuInformation = new List<CpuInfo>();
        [System.Runtime.Serialization.DataMember]
        public List<CpuInfo> CpuInformation
        {
            get { return cpuInformation; }
            set { cpuInformation = value; }
        }
        [System.Runtime.Serialization.DataMember]
        public string ComputerName { get; set; }
        [System.Runtime.Serialization.DataMember]
        public double RamSize { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string ServiceTag { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string SerialNumber { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string ExpressServiceTag { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string WarrantyInfo { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string SystemModel { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string Locale { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string OSLanguage { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string MUILanguage { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string Region { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int GeoID { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string CurrentUserRegion { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string DiskSize { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int ScreenSize { get; set; }
        /// <summary>
        /// FormFactor is a typed value, while ChassisType is a plain int.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public FormFactor FormFactor { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int ChassisType { get; set; }
        [System.Runtime.Serialization.DataMember]
        public bool Has3DCamera { get; set; }
        /// <summary>
        /// This is non-nullable like OSInfo.OOBECompleteDate, so an unset value means
        /// DateTime.MinValue.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public DateTime OOBECompleteDate { get; set; }
        /// <summary>
        /// FreeDiskSpaceOfC and MediaTypeOfC single out drive C:, apart from the per-disk values in
        /// DiskInfo.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public long FreeDiskSpaceOfC { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string MediaTypeOfC { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string BiosID { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string LanguageCulture { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string OSVersion { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string CPUName { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string BiosVersion { get; set; }
        [System.Runtime.Serialization.DataMember]
        public int TotalSystemMemory { get; set; }
    }
    #endregion
}
