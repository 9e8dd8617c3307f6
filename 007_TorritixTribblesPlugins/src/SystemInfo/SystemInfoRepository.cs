/*
 * Static facade that answers each hardware query by delegating to SystemQueryHelper, aliased as
 * Client. It also assembles a SummaryInfo from WMI property reads, region lookups and CacheManager
 * values. The only state held here is one RegionCountry instance, and every other getter re-reads
 * its source on each access.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Torritix.Client.Framework;
using Torritix.Tribbles.Plugins.SystemInfo.Repository;

namespace Torritix.Tribbles.Plugins.SystemInfo
{
    using Client = Torritix.Tribbles.Plugins.SystemInfo.Repository.SystemQueryHelper;
    /// <summary>
    /// SystemInfoRepository definitions
    /// </summary>
    public static class SystemInfoRepository
    {
        /// <summary>
        /// The region instance
        /// </summary>
        private static RegionCountry regionInstance = new RegionCountry();

        /// <summary>
        /// Gets or sets RegionInstance.
        /// </summary>
        internal static RegionCountry RegionInstance { get { return regionInstance ?? (regionInstance = new RegionCountry()); } }

        /// <summary>
        /// Gets CpuInfo.
        /// </summary>
        public static CpuInfo GetCpuInfo
        {
            get
            {
                // Evaluated anew on every read; nothing is stored in this class.
                return Client.GetCpuInfo;
            }
        }

        /// <summary>
        /// Gets PhysicalRamInfo.
        /// </summary>
        public static PhysicalRamInfo GetRamInfo
        {
            get
            {
                return Client.GetRamInfo;
            }
        }

        /// <summary>
        /// Gets BiosInfo.
        /// </summary>
        public static BiosInfo GetBiosInfo
        {
            get
            {
                return Client.GetBiosInfo;
            }
        }

        /// <summary>
        /// Gets GraphicsInfo List.
        /// </summary>
        public static List<GraphicsInfo> GetGraphicsInfo
        {
            get
            {
                return Client.GetGraphicsInfo;
            }
        }

        /// <summary>
        /// Gets Network Info List.
        /// </summary>
        public static List<NicInfo> GetNetworkInfo
        {
            get
            {
                return Client.GetNetworkInfo;
            }
        }

        /// <summary>
        /// Gets OSInfo.
        /// </summary>
        public static OSInfo GetOSInfo
        {
            get
            {
                return Client.GetOSInfo;
            }
        }

        /// <summary>
        /// Gets Storage Info List.
        /// </summary>
        public static List<DiskInfo> GetStorageInfo
        {
            get
            {
                return Client.GetStorageInfo;
            }
        }

        /// <summary>
        /// Gets LogicalDiskInfo List.
        /// </summary>
        public static List<PartitionInfo> GetLogicalDiskInfo
        {
            get
            {
                return Client.GetLogicalDiskInfo;
            }
        }

        /// <summary>
        /// Gets InstalledSoftware List.
        /// </summary>
        public static List<SoftwareItem> GetInstalledSoftware
        {
            get
            {
                return Client.GetInstalledSoftware;
            }
        }

        /// <summary>
        /// Gets Summary.
        /// </summary>
        public static SummaryInfo GetSummary
        {
            get
            {
                // A fresh SummaryInfo is built on every access, so callers never share one.
                var sysInfo = new SummaryInfo();
                // The whole body is one lambda. An exception at any step skips every later step,
                // leaving those fields as the SummaryInfo constructor set them.
                Tryblock.Run(() =>
                {
                    sysInfo.ComputerName = Client.GetPropertyValue(SystemInfoConstants.ComputerSystems[0], SystemInfoConstants.ComputerSystems[1]);
                    // Clearing first leaves CpuInformation with exactly one entry, the one from
                    // GetCpuInfo.
                    sysInfo.CpuInformation.Clear();
                    sysInfo.CpuInformation.Add(GetCpuInfo);
                    var ram = GetRamInfo;
                    // Only the total in GB is kept from the RAM result.
                    sysInfo.RamSize = ram.TotalPhysicalCapacityInGb;
                    sysInfo.SerialNumber = Client.GetPropertyValue(SystemInfoConstants.OperatingSystems[0], SystemInfoConstants.OperatingSystems[1]);
                    sysInfo.WarrantyInfo = null;
                    sysInfo.Locale = Client.GetPropertyValue(SystemInfoConstants.OperatingSystemsLocale[0], SystemInfoConstants.OperatingSystemsLocale[1]);
                    sysInfo.OSLanguage = Client.GetPropertyValue(SystemInfoConstants.OperatingSystemsOSLanguage[0], SystemInfoConstants.OperatingSystemsOSLanguage[1]);
                    sysInfo.MUILanguage = Client.GetPropertyValue(SystemInfoConstants.OperatingSystemsMUILanguage[0], SystemInfoConstants.OperatingSystemsMUILanguage[1]);
                    sysInfo.DiskSize = Client.GetPropertyValue(SystemInfoConstants.DiskDriveSize[0], SystemInfoConstants.DiskDriveSize[1]);
                    // Region() reads the location name in the process's own context. Region(true)
                    // runs the same lookup through Impersonator.RunImpersonated, so the two values
                    // can differ.
                    sysInfo.Region = RegionInstance.Region();
                    sysInfo.CurrentUserRegion = RegionInstance.Region(true);
                    sysInfo.ScreenSize = Client.GetScreenInch;
                    // Parsed with a fixed en-US culture so the result does not depend on local
                    // number formats. Text that is not a plain integer makes int.Parse throw,
                    // which ends the remaining steps.
                    sysInfo.ChassisType = int.Parse(Client.GetPropertyValue(SystemInfoConstants.SystemEnclosure[0], SystemInfoConstants.SystemEnclosure[1]), new CultureInfo("en-US"));
                    sysInfo.FormFactor = Client.GetSystemType;
                    sysInfo.Has3DCamera = Client.Has3DCamera();
                    sysInfo.LanguageCulture = Client.GetLanguageCulture();
                    // Uses the field directly. It is set at declaration and never cleared here, so
                    // it is the same object RegionInstance returns.
                    sysInfo.GeoID = regionInstance.GetGeoID();
                    var serviceTag = CacheManager.ServiceTag;
                    sysInfo.ServiceTag = serviceTag;
                    // The custom format fills digits from the right: 12345678901 becomes
                    // "123-456-789-01". Any extra digits go into the first group, so 123456789012
                    // becomes "1234-567-890-12".
                    sysInfo.ExpressServiceTag = TorritixServiceTagConvertor.Base36decode(serviceTag).ToString("###-###-###-##", new CultureInfo("en-US"));
                    sysInfo.SystemModel = CacheManager.SystemModel;
                    sysInfo.BiosID = CacheManager.BiosID;
                    sysInfo.BiosVersion = CacheManager.BiosVersion;
                    sysInfo.CPUName = CacheManager.CPUName;
                    sysInfo.FreeDiskSpaceOfC = CacheManager.FreeDiskSpaceOfC;
                    sysInfo.OOBECompleteDate = CacheManager.OOBECompleteDate;
                    sysInfo.OSVersion = CacheManager.OSVersion;
                    sysInfo.MediaTypeOfC = CacheManager.MediaTypeOfC;
                    sysInfo.TotalSystemMemory = CacheManager.TotalSysemMemory;
                });
                return sysInfo;
            }
        }

        public static string PlatformName
        {
            get
            {
                // Trim removes surrounding whitespace from the cached model text before it is
                // returned.
                return CacheManager.SystemModel.Trim();
            }
        }

        public static LobInfo GetBiosLob
        {
            get
            {
                // Wraps the cached Lob value in a new LobInfo on each access.
                return new LobInfo { Lob = CacheManager.Lob };
            }
        }

        /// <summary>
        /// Validate and fix problematic product name.
        /// </summary>
        /// <param name="productName">To be validated and fixed product name</param>
        /// <returns>Product name</returns>
        public static string ValidateFixProductName(string productName)
        {
            return Client.ValidateFixProductName(productName);
        }
    }
}
