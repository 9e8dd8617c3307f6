/*
 * Holds the plugin's identity strings and the WMI names it reads. These are property names grouped
 * by WMI class, ready-made SELECT queries, and two-element arrays that pair a class name with one
 * property name. Several constants share a value, such as "Manufacturer", "Name", "SerialNumber"
 * or "Size", because different WMI classes use the same property names. Which class a name belongs
 * to is shown only by the region it sits in.
 */
using System.Linq;

using Torritix.Tribbles.Plugins.SystemInfo.Repository.Storage;

namespace Torritix.Tribbles.Plugins.SystemInfo
{
    /// <summary>
    /// SystemInfoConstants definitions
    /// </summary>
    public static class SystemInfoConstants
    {
        /// <summary>
        /// The current plugin id
        /// </summary>
        public const string PluginId = "{44cadb51-6149-49b2-a02d-c4efcaa3e89b}";

        /// <summary>
        /// The current plugin name
        /// </summary>
        public const string PluginName = "SystemInfo";

        /// <summary>
        /// The current plugin description
        /// </summary>
        public const string PluginDescription = "Provides the capabilities to query some hardware related information from WMI";

        #region Hardware information resource names

        #region Cpu class properties

        /// <summary>
        /// Property names of Win32_Processor results, the class the Win32Processor query below
        /// selects.
        /// </summary>
        public static readonly string CpuName = "Name";
        public static readonly string ClockSpeed = "MaxClockSpeed";
        public static readonly string CoreNumber = "NumberOfCores";
        public static readonly string L2CacheSize = "L2CacheSize";
        public static readonly string L3CacheSize = "L3CacheSize";
        public static readonly string CpuManufacturer = "Manufacturer";
        /// <summary>
        /// AddressWidth is the processor's address width in bits, e.g. 32 or 64, exposed here under
        /// the name Platform.
        /// </summary>
        public static readonly string Platform = "AddressWidth";

        #endregion

        #region physic memory class properties

        /// <summary>
        /// Property names of Win32_PhysicalMemory, one instance per memory module. BankLabel is a
        /// text label, not a numeric index, despite the constant's name.
        /// </summary>
        public static readonly string BankNumber = "BankLabel";
        public static readonly string RamManufacturer = "Manufacturer";
        /// <summary>
        /// Capacity is reported by WMI in bytes for a single module, so totals must be summed
        /// across instances.
        /// </summary>
        public static readonly string Capacity = "Capacity";
        public static readonly string RamSpeed = "Speed";

        #endregion

        #region Bios class properties

        /// <summary>
        /// Property names of Win32_BIOS. Manufacturer has the same value as CpuManufacturer and
        /// RamManufacturer but is meant for the BIOS class.
        /// </summary>
        public static readonly string BiosManufacturer = "Manufacturer";
        /// <summary>
        /// WMI returns ReleaseDate in CIM datetime text form, not as a .NET DateTime.
        /// </summary>
        public static readonly string ReleaseDate = "ReleaseDate";
        /// <summary>
        /// SMBIOSBIOSVersion is the vendor's BIOS version string, separate from the SMBIOS
        /// specification version given by the major and minor pair below.
        /// </summary>
        public static readonly string BiosVersion = "SMBIOSBIOSVersion";
        public static readonly string SMBiosMajorVersion = "SMBIOSMajorVersion";
        public static readonly string SMBiosMinorVersion = "SMBIOSMinorVersion";

        #endregion

        #region Display class properties

        /// <summary>
        /// AdapterCompatibility on Win32_VideoController holds the adapter's vendor text, which is
        /// why it serves as the graphics manufacturer.
        /// </summary>
        public static readonly string GraphicsManufacturer = "AdapterCompatibility";
        public static readonly string GraphicsModel = "Name";
        /// <summary>
        /// AdapterRAM is reported in bytes.
        /// </summary>
        public static readonly string MemorySize = "AdapterRAM";
        public static readonly string ColorDepth = "CurrentBitsPerPixel";
        public static readonly string HorizontalResolution = "CurrentHorizontalResolution";
        public static readonly string VerticalResolution = "CurrentVerticalResolution";
        /// <summary>
        /// These software names match Win32_SoftwareFeature properties, the class the
        /// SoftwareFeature query selects, although they sit in the display region.
        /// </summary>
        public static readonly string ApplicationName = "ProductName";
        public static readonly string VendorName = "Vendor";
        public static readonly string SoftwareVersion = "Version";
        public static readonly string SoftwareBuildNumber = string.Empty;
        public static readonly string InstallDate = "InstallDate";
        public static readonly string LastTimeUsed = "LastUse";

        #endregion

        #region Network class properties

        /// <summary>
        /// Property names of Win32_NetworkAdapter. Connected maps to Installed and CurrentConnected
        /// maps to NetEnabled, two separate boolean flags.
        /// </summary>
        public static readonly string InterfaceName = "Name";
        public static readonly string InterfaceType = "AdapterType";
        public static readonly string Connected = "Installed";
        public static readonly string CurrentConnected = "NetEnabled";
        public static readonly string SSId = "SSID";
        public static readonly string AuthProtocol = "AuthenAlgorithm";

        #endregion

        #region Operating System class properties

        /// <summary>
        /// Property names of Win32_OperatingSystem. Caption is the product name text, and Version
        /// is a dotted version string.
        /// </summary>
        public static readonly string OSName = "Caption";
        public static readonly string OSVersion = "Version";
        /// <summary>
        /// Locale and OSLanguage are both codes, the first a hexadecimal string and the second a
        /// number, so they are not directly comparable.
        /// </summary>
        public static readonly string Locale = "Locale";
        public static readonly string OSLanguage = "OSLanguage";
        /// <summary>
        /// MUILanguages is a string array in WMI, unlike the scalar properties around it.
        /// </summary>
        public static readonly string MUILanguage = "MUILanguages";
        public static readonly string OSBuildNumber = "BuildNumber";
        public static readonly string Architecture = "OSArchitecture";
        public static readonly string ServicePackMajorVersion = "ServicePackMajorVersion";
        public static readonly string ServicePackMinorVersion = "ServicePackMinorVersion";

        #endregion

        #region Storage class properties

        /// <summary>
        /// Used against MSFT_PhysicalDisk. DiskSerialNumber has the same value but is read from
        /// Win32_DiskDrive.
        /// </summary>
        public static readonly string MSFTDiskSerialNumber = "SerialNumber";

        public static readonly string DiskModel = "Model";

        public static readonly string DiskSerialNumber = "SerialNumber";

        /// <summary>
        /// On Win32_DiskDrive, Size is the disk's total size in bytes. PartitionSize below uses the
        /// same name on Win32_LogicalDisk.
        /// </summary>
        public static readonly string DiskCapacity = "Size";

        public static readonly string DiskIndex = "Index";

        /// <summary>
        /// In the Win32_LogicalDiskToPartition association, Antecedent references the partition and
        /// Dependent references the logical disk. Both are object paths, not plain values.
        /// </summary>
        public static readonly string PartitionOfLogicalDisk = "Antecedent";

        public static readonly string LogicalDiskOfPartition = "Dependent";

        /// <summary>
        /// MediaType, BusType and SpindleSpeed are read from MSFT_PhysicalDisk, which exposes them
        /// as numeric codes.
        /// </summary>
        public static readonly string MediaType = "MediaType";

        public static readonly string BusType = "BusType";

        public static readonly string SpindleSpeed = "SpindleSpeed";

        /// <summary>
        /// Negative, so it cannot clash with any rotation speed the SpindleSpeed property reports.
        /// </summary>
        public static readonly int InvalidSpindleSpeed = -1;

        /// <summary>
        /// On Win32_LogicalDisk, Caption is the drive letter with a colon, e.g. "C:", and
        /// FileSystem is text such as "NTFS".
        /// </summary>
        public static readonly string DriveLetter = "Caption";

        public static readonly string Format = "FileSystem";

        public static readonly string PartitionSize = "Size";

        /// <summary>
        /// FreeSpace and Size are both in bytes, so a usage ratio can be taken without unit
        /// conversion.
        /// </summary>
        public static readonly string PartitionFreeSpace = "FreeSpace";

        /// <summary>
        /// Full-table queries: each returns every instance of its class with all properties.
        /// </summary>
        public static readonly string Win32Processor = "SELECT * FROM Win32_Processor";

        public static readonly string PhysicalMemory = "SELECT * FROM Win32_PhysicalMemory";

        public static readonly string Win32Bios = "SELECT * FROM Win32_BIOS";

        public static readonly string VideoController = "SELECT * FROM Win32_VideoController";

        public static readonly string NetworkAdapter = "SELECT * FROM Win32_NetworkAdapter";

        public static readonly string OperatingSystem = "SELECT * FROM Win32_OperatingSystem";

        public static readonly string DiskDrive = "SELECT * FROM Win32_DiskDrive";

        /// <summary>
        /// MSFT_PhysicalDisk is not in the default WMI namespace, so this query has to run against
        /// MSFTStorageNamespace.
        /// </summary>
        public static readonly string MSFTStorage = "SELECT * FROM MSFT_PhysicalDisk";

        public static readonly string MSFTStorageNamespace = @"root\Microsoft\Windows\Storage";

        public static readonly string LogicalDisk = "SELECT * FROM Win32_LogicalDisk";

        /// <summary>
        /// An association class: each instance links one partition to one logical disk through
        /// Antecedent and Dependent.
        /// </summary>
        public static readonly string LogicalDiskToPartition = "SELECT * FROM Win32_LogicalDiskToPartition";

        public static readonly string SoftwareFeature = "SELECT * FROM Win32_SoftwareFeature";
        #endregion

        #endregion

        /// <summary>
        /// ComputerSystem class name and properties
        /// </summary>
        internal static readonly string[] ComputerSystems = new [] { "Win32_ComputerSystem", "Name" };

        /// <summary>
        /// System Enclosure
        /// </summary>
        internal static readonly string[] SystemEnclosure = new[] { "Win32_SystemEnclosure", "ChassisTypes" };

        /// <summary>
        /// Win32Bios class name and properties
        /// </summary>
        internal static readonly string[] Win32Bioses = new[] { "Win32_Bios", "SerialNumber" };

        /// <summary>
        /// PhysicalMemory class name and properties
        /// </summary>
        internal static readonly string[] PhysicalMemories = new [] { "Win32_PhysicalMemory", "MemoryType" };

        /// <summary>
        /// Win32_Processor class name and properties
        /// </summary>
        internal static readonly string[] Win32Processors = new [] { "Win32_Processor", "DeviceID" };

        /// <summary>
        /// Operating System class name and properties sample
        /// </summary>
        internal static readonly string[] OperatingSystems = new[] { "Win32_OperatingSystem", "SerialNumber" };

        /// <summary>
        /// ComputerSystemProduct class name and properties sample
        /// </summary>
        internal static readonly string[] ComputerSystemProducts = new[] { "Win32_ComputerSystemProduct", "IdentifyingNumber" };

        /// <summary>
        /// ComputerSystemModel class name and properties sample
        /// </summary>
        internal static readonly string[] ComputerSystemModels = new[] { "Win32_ComputerSystem", "Model" };

        /// <summary>
        /// Locale class name and properties sample
        /// </summary>
        internal static readonly string[] OperatingSystemsLocale = new[] { "Win32_OperatingSystem", "Locale" };

        /// <summary>
        /// OSLanguage class name and properties sample
        /// </summary>
        internal static readonly string[] OperatingSystemsOSLanguage = new[] { "Win32_OperatingSystem", "OSLanguage" };

        /// <summary>
        /// MUILanguage class name and properties sample
        /// </summary>
        internal static readonly string[] OperatingSystemsMUILanguage = new[] { "Win32_OperatingSystem", "MUILanguages" };

        /// <summary>
        /// CountryCode class name and properties sample
        /// </summary>
        internal static readonly string[] OperatingSystemsCountryCode = new[] { "Win32_OperatingSystem", "CountryCode" };

        /// <summary>
        /// DiskSize class name and properties name sample
        /// </summary>
        internal static readonly string[] DiskDriveSize = new[] { "Win32_DiskDrive", "Size" };

        /// <summary>
        /// MonitorMaxHorizontalImageSize class name and properties name sample
        /// </summary>
        internal static readonly string[] MonitorMaxHorizontalImageSize = new[] { "WmiMonitorBasicDisplayParams", "MaxHorizontalImageSize" };

        /// <summary>
        /// MonitorMaxVerticalImageSize class name and properties name sample
        /// </summary>
        internal static readonly string[] MonitorMaxVerticalImageSize = new[] { "WmiMonitorBasicDisplayParams", "MaxVerticalImageSize" };

        /// <summary>
        /// The withdraw request guid 
        /// </summary>
        internal static readonly string RequestGuid = "37d42206-2f68-48be-a09a-9f9b6424ad85";

        /// <summary>
        /// DeviceIDs sample
        /// </summary>
        internal static readonly string DeviceIDs = "SELECT * FROM Win32_PnPEntity Where service = 'usbvideo'";
    }
}
