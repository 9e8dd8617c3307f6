/*
 * Collects hardware, OS, storage and installed-software details for the SystemInfo plugin, mostly
 * by running WMI queries and copying selected properties into plain info objects. Every query goes
 * through GetWmiCollection to the shared WmiFacilityInstance, which by default wraps the live WMI
 * searcher in a per-query cache, so repeated reads of the same class within the process reuse the
 * first result. Property values come back as strings and are parsed with fallbacks, so a missing
 * or malformed value yields 0, false or an empty string rather than an exception. A few values
 * come from the registry, a settings-named file or raw SMBIOS bytes instead of plain WMI
 * properties.
 */
namespace Torritix.Tribbles.Plugins.SystemInfo.Repository {
    using Torritix.Tribbles.Common;
    using Torritix.Tribbles.Plugins.SystemInfo.Properties;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Management;
    using Microsoft.Win32;
    using Torritix.Tribbles.Common.Logging;
    using System.Threading;
    using Torritix.Client.Framework;

    /// <summary>
    /// Static facade over the WMI facility; its static constructor builds the disk manufacturer
    /// prefix table before any member runs.
    /// </summary>
    public static class SystemQueryHelper {
        static SystemQueryHelper() {
            diskMenufactureMap = null;
            wmiFacilityInstance = null;
            biosId = string.Empty;

            // The map must exist before GetStorageInfo calls RetrieveDiskManufacture, which reads
            // it without a null check.
            IniDiskManufacturerMap();
        }

        #region SystemCigDataTransform

        /// <summary>
        /// Reads only the first processor row, so on a machine with several processor rows the rest
        /// are ignored. Each numeric field falls back to 0 when its property is missing or not an
        /// integer.
        /// </summary>
        public static CpuInfo GetCpuInfo {
            get {
                CpuInfo cpuInfo = new CpuInfo();

                // The info object is created outside this lambda and returned after it, so if the
                // lambda stops early the caller still gets a partly filled object.
                Tryblock.Run(() => {
                    List<WmiManagementItem> collection = GetWmiCollection(SystemInfoConstants.Win32Processor);
                    if(collection != null && collection.Count > 0) {
                        WmiManagementItem item = collection[0];

                        int resultInt = 0;
                        cpuInfo.ClockSpeed = Int32.TryParse(GetPropertyValue(item, SystemInfoConstants.ClockSpeed), out resultInt) ? resultInt : 0;
                        resultInt = 0;
                        cpuInfo.CoreNumber = Int32.TryParse(GetPropertyValue(item, SystemInfoConstants.CoreNumber), out resultInt) ? resultInt : 0;
                        resultInt = 0;
                        cpuInfo.L2CacheSize = Int32.TryParse(GetPropertyValue(item, SystemInfoConstants.L2CacheSize), out resultInt) ? resultInt : 0;
                        resultInt = 0;
                        cpuInfo.L3CacheSize = Int32.TryParse(GetPropertyValue(item, SystemInfoConstants.L3CacheSize), out resultInt) ? resultInt : 0;
                        // These read the same row as item; collection[0] and item are the same
                        // reference.
                        cpuInfo.Manufacturer = GetPropertyValue(collection[0], SystemInfoConstants.CpuManufacturer);
                        cpuInfo.Platform = GetPropertyValue(collection[0], SystemInfoConstants.Platform);
                        cpuInfo.Name = GetPropertyValue(collection[0], SystemInfoConstants.CpuName);
                    }
                });

                return cpuInfo;
            }
        }

        /// <summary>
        /// Builds one RamInfo per memory module row, then totals their capacities.
        /// </summary>
        public static PhysicalRamInfo GetRamInfo {
            get {
                PhysicalRamInfo physicalRam = new PhysicalRamInfo();
                List<RamInfo> ramInfoList = new List<RamInfo>();

                Tryblock.Run(() => {
                    List<WmiManagementItem> collection = GetWmiCollection(SystemInfoConstants.PhysicalMemory);
                    if(collection != null && collection.Count > 0) {
                        double resultDouble;

                        foreach(var item in collection) {
                            RamInfo ramInfo = new RamInfo();
                            ramInfo.BankNumber = GetPropertyValue(item, SystemInfoConstants.BankNumber);
                            resultDouble = 0.0;
                            // Capacity is parsed as a double; an unparsable value counts as 0 and
                            // so adds nothing to the total below.
                            ramInfo.Capacity = Double.TryParse(GetPropertyValue(item, SystemInfoConstants.Capacity), out resultDouble) ? resultDouble : 0.0;
                            ramInfo.Manufacturer = GetPropertyValue(item, SystemInfoConstants.RamManufacturer);
                            int resultInt = 0;
                            ramInfo.Speed = Int32.TryParse(GetPropertyValue(item, SystemInfoConstants.RamSpeed), out resultInt) ? resultInt : 0;
                            
                            ramInfoList.Add(ramInfo);
                        }
                    }

                    // This runs even when the query returned no rows, so RamList is an empty list
                    // rather than null and the total comes out as 0.
                    physicalRam.RamList = ramInfoList;
                    var totalCapacityInKb = physicalRam.RamList.Sum(r => r.Capacity);
                    // The summed capacity is divided by 1024 three times and rounded; two modules
                    // of 8589934592 each sum to 17179869184, which gives exactly 16.
                    physicalRam.TotalPhysicalCapacityInGb = (int)Math.Round((totalCapacityInKb / 1024 / 1024 / 1024));
                });

                return physicalRam;
            }
        }

        public static string GetLanguageCulture() {
            // Returns the culture name of the calling thread's UI culture, such as "en-US", so the
            // result depends on which thread calls it.
            return System.Threading.Thread.CurrentThread.CurrentUICulture.Name;
        }

        /// <summary>
        /// Fills BIOS details from the first BIOS row; the identifier comes from the separate raw
        /// SMBIOS read in GetBiosId.
        /// </summary>
        public static BiosInfo GetBiosInfo {
            get {
                BiosInfo biosInfo = new BiosInfo();

                Tryblock.Run(() => {
                    List<WmiManagementItem> collection = GetWmiCollection(SystemInfoConstants.Win32Bios);
                    if(collection != null && collection.Count > 0) {
                        WmiManagementItem item = collection[0];

                        biosInfo.Manufacturer = GetPropertyValue(item, SystemInfoConstants.BiosManufacturer);
                        string releaseDate = GetPropertyValue(item, SystemInfoConstants.ReleaseDate);
                        // Keeps only the first eight characters of the release date string; a
                        // shorter string is kept whole.
                        biosInfo.ReleaseDate = releaseDate.Length >= 8 ? releaseDate.Substring( 0, 8 ) : releaseDate;

                        biosInfo.Version = GetPropertyValue(item, SystemInfoConstants.BiosVersion);
                        // Joins major and minor with a dot; if both are missing the result is just
                        // ".".
                        biosInfo.SMBiosVersion = GetPropertyValue(item, SystemInfoConstants.SMBiosMajorVersion) + "." + GetPropertyValue(item, SystemInfoConstants.SMBiosMinorVersion);
                        biosInfo.BiosID = GetBiosId();
                    }
                });

                return biosInfo;
            }
        }

        /// <summary>
        /// Produces one GraphicsInfo per video controller row; no rows gives an empty list.
        /// </summary>
        public static List<GraphicsInfo> GetGraphicsInfo {
            get {
                List<GraphicsInfo> graphicsInfoList = new List<GraphicsInfo>();

                Tryblock.Run(() => {
                    foreach(var item in (GetWmiCollection(SystemInfoConstants.VideoController) ?? new List<WmiManagementItem>())) {
                        GraphicsInfo graphicInfo = new GraphicsInfo();

                        int resultInt = 0;
                        graphicInfo.ColorDepth = Int32.TryParse(GetPropertyValue(item, SystemInfoConstants.ColorDepth), out resultInt) ? resultInt : 0;
                        graphicInfo.Manufacturer = GetPropertyValue(item, SystemInfoConstants.GraphicsManufacturer);
                        long resultLong = 0;
                        graphicInfo.MemorySize = Int64.TryParse(GetPropertyValue(item, SystemInfoConstants.MemorySize), out resultLong) ? resultLong : 0;
                        graphicInfo.Model = GetPropertyValue(item, SystemInfoConstants.GraphicsModel);
                        
                        string wResolution = GetPropertyValue(item, SystemInfoConstants.HorizontalResolution);
                        string hResolution = GetPropertyValue(item, SystemInfoConstants.VerticalResolution);
                        // Resolution is left empty only when both parts are missing; if one is
                        // missing the other is still joined, for example "1920 x ".
                        if(string.IsNullOrEmpty(wResolution) && string.IsNullOrEmpty(hResolution)) {
                            graphicInfo.Resolution = string.Empty;
                        } else {
                            graphicInfo.Resolution = wResolution + " x " + hResolution;
                        }
                        
                        graphicsInfoList.Add( graphicInfo );
                    }
                });

                return graphicsInfoList;
            }
        }

        /// <summary>
        /// One NicInfo per network adapter row; the two connection flags are false unless the
        /// property text parses as a boolean.
        /// </summary>
        public static List<NicInfo> GetNetworkInfo {
            get {
                List<NicInfo> nicInfoList = new List<NicInfo>();

                Tryblock.Run(() => {
                    foreach(var item in (GetWmiCollection(SystemInfoConstants.NetworkAdapter) ?? new List<WmiManagementItem>())) {
                        NicInfo nicInfo = new NicInfo();

                        bool resultBool = false;
                        // Boolean.TryParse accepts only "True" or "False" in any letter case, so
                        // any other text leaves the flag false.
                        nicInfo.Connected = Boolean.TryParse(GetPropertyValue(item, SystemInfoConstants.Connected), out resultBool) ? resultBool : false;
                        resultBool = false;
                        nicInfo.CurrentConnected = Boolean.TryParse(GetPropertyValue(item, SystemInfoConstants.CurrentConnected), out resultBool) ? resultBool : false;
                        nicInfo.InterfaceName = GetPropertyValue(item, SystemInfoConstants.InterfaceName);
                        nicInfo.InterfaceType = GetPropertyValue(item, SystemInfoConstants.InterfaceType);
                        // Proxy is always set to an empty string here; nothing in this method
                        // reads a proxy value.
                        nicInfo.Proxy = string.Empty;

                        nicInfoList.Add( nicInfo );
                    }
                });

                return nicInfoList;
            }
        }

        /// <summary>
        /// Reads the first operating system row, then the out-of-box setup completion date in a
        /// second, separate Tryblock.Run call.
        /// </summary>
        public static OSInfo GetOSInfo {
            get {
                OSInfo info = new OSInfo();

                Tryblock.Run(() => {
                    List<WmiManagementItem> collection = GetWmiCollection(SystemInfoConstants.OperatingSystem) ?? new List<WmiManagementItem>();

                    if(collection.Count > 0) {
                        WmiManagementItem item = collection[0];
                        info.Architecture = GetPropertyValue(item, SystemInfoConstants.Architecture);
                        info.BuildNumber = GetPropertyValue(item, SystemInfoConstants.OSBuildNumber);
                        info.Name = GetPropertyValue(item, SystemInfoConstants.OSName);
                        info.SerialNumber = GetPropertyValue(item, SystemInfoConstants.MSFTDiskSerialNumber);
                        // Joined with a dot the same way as the SMBIOS version, so missing parts
                        // give ".".
                        info.ServicePackVersion = GetPropertyValue(item, SystemInfoConstants.ServicePackMajorVersion) + "." + GetPropertyValue(item, SystemInfoConstants.ServicePackMinorVersion);
                        info.Version = GetPropertyValue(item, SystemInfoConstants.OSVersion);
                        info.Locale = GetPropertyValue(item, SystemInfoConstants.Locale);
                        info.OSLanguage = GetPropertyValue(item, SystemInfoConstants.OSLanguage);
                        info.MUILanguage = GetPropertyValue(item, SystemInfoConstants.MUILanguage);
                    }
                });

                Tryblock.Run(() => {
                    // GetOOBECompleteDate returns a fixed default date when nothing can be read,
                    // so the field is always set if this call completes.
                    info.OOBECompleteDate = GetOOBECompleteDate();
                });

                return info;
            }
        }

        /// <summary>
        /// Works in two passes. First it reads bus type, spindle speed and media type per physical
        /// drive from the storage namespace, keyed by trimmed serial number; then it builds one
        /// DiskInfo per disk drive and joins the two by serial. Logical drives are attached to each
        /// disk through the logical-disk-to-partition association rows.
        /// </summary>
        public static List<DiskInfo> GetStorageInfo {
            get {
                List<DiskInfo> diskInfoList = new List<DiskInfo>();

                Tryblock.Run(() => {
                    //Win32_diskDrive not expose available spindle and media information, use MSFT_PhysicalDisk which is not available on XP,otherwise would return null list
                    var physicalDriveCollection = GetWmiCollection(SystemInfoConstants.MSFTStorage, SystemInfoConstants.MSFTStorageNamespace) ?? new List<WmiManagementItem>();
                    var physicalDriveDict = new Dictionary<string, PhysicalDriveInfo>();

                    foreach(var item in physicalDriveCollection) {
                        // Drives without a serial cannot be joined to a disk drive later, so they
                        // are logged and skipped.
                        var serialNumber = GetPropertyValue(item, SystemInfoConstants.MSFTDiskSerialNumber).Trim();
                        if(!string.IsNullOrEmpty(serialNumber)) {
                            var physicalDrive = new PhysicalDriveInfo();
                            physicalDrive.SerialNumber = serialNumber;
                            var busType = GetPropertyValue(item, SystemInfoConstants.BusType);
                            if(!string.IsNullOrEmpty(busType)) {
                                // Int32.Parse throws on a non-numeric value, which would end the
                                // whole lambda and leave any disks already added as the only
                                // result.
                                physicalDrive.BusType = (BusType)Int32.Parse(busType);
                            }
                            else {
                                Logger.Debug(string.Format("could not find BusType of the harddrive with {0} serial number", physicalDrive.SerialNumber, CultureInfo.InvariantCulture));
                            }
                            var spindleSpeed = GetPropertyValue(item, SystemInfoConstants.SpindleSpeed);
                            if(!string.IsNullOrEmpty(spindleSpeed)) {
                                physicalDrive.SpindleSpeed = Int64.Parse(spindleSpeed);
                            }
                            else {
                                physicalDrive.SpindleSpeed = SystemInfoConstants.InvalidSpindleSpeed;
                                Logger.Debug(string.Format("could not find SpindleSpeed of the harddrive with {0} serial number", physicalDrive.SerialNumber, CultureInfo.InvariantCulture));
                            }
                            var mediaType = GetPropertyValue(item, SystemInfoConstants.MediaType);
                            if(!string.IsNullOrEmpty(mediaType)) {
                                // The numeric media type is cast straight to the enum without
                                // checking that the value is defined.
                                physicalDrive.MediaType = (MediaType)Int32.Parse(mediaType);
                                //overwrite unspecified media type according to bus type and spindle speed
                                if(physicalDrive.MediaType == MediaType.Unspecified) {
                                    // A reported SSD bus type wins; otherwise a positive spindle
                                    // speed means HDD and exactly 0 means Others. A negative
                                    // speed, such as the value stored when the speed is missing,
                                    // leaves the media type Unspecified.
                                    if(physicalDrive.BusType == BusType.SSD) {
                                        physicalDrive.MediaType = MediaType.Type_SSD;
                                    }
                                    else if(physicalDrive.SpindleSpeed > 0) {
                                        physicalDrive.MediaType = MediaType.HDD;
                                    }
                                    else if(physicalDrive.SpindleSpeed == 0) {//-1 means sipin speed is not supported by drive
                                        physicalDrive.MediaType = MediaType.Others;
                                    }
                                }
                            }
                            else {
                                Logger.Debug(string.Format("could not find media type of the harddrive with {0} serial number", physicalDrive.SerialNumber, CultureInfo.InvariantCulture));
                            }
                            // Indexer assignment rather than Add, so a repeated serial replaces
                            // the earlier drive instead of throwing.
                            physicalDriveDict[physicalDrive.SerialNumber] = physicalDrive;
                        }
                        else {
                            Logger.Debug("could not find the harddrive information");
                        }
                    }

                    // Fetched once before the loop; with the default cached facility, repeated
                    // reads return the stored rows anyway.
                    var logicalDiskToPartition = GetWmiCollection(SystemInfoConstants.LogicalDiskToPartition) ?? new List<WmiManagementItem>();
                    foreach(var item in (GetWmiCollection(SystemInfoConstants.DiskDrive) ?? new List<WmiManagementItem>())) {
                        DiskInfo diskInfo = new DiskInfo();

                        long resultLong = 0;
                        diskInfo.Capacity = Int64.TryParse(GetPropertyValue(item, SystemInfoConstants.DiskCapacity), out resultLong) ? resultLong : 0;
                        diskInfo.Model = GetPropertyValue(item, SystemInfoConstants.DiskModel).Trim();
                        // Trimmed so it matches the trimmed keys stored in physicalDriveDict.
                        diskInfo.SerialNumber = GetPropertyValue(item, SystemInfoConstants.DiskSerialNumber).Trim();
                        diskInfo.Manufacturer = RetrieveDiskManufacture(diskInfo.Model);
                        // the logical disks on this disk's partitions, whose ids read "Disk #<disk index>, Partition #<n>"
                        string partitionOfDisk = "Disk #" + GetPropertyValue(item, SystemInfoConstants.DiskIndex) + ",";
                        // A partition belongs to this disk when one association row both names
                        // this disk index and ends with the quoted drive letter. For index 1 the
                        // search text is "Disk #1,", and the trailing comma keeps it from matching
                        // "Disk #10,".
                        diskInfo.PartitionList = GetLogicalDiskInfo.FindAll(p => logicalDiskToPartition.Exists(l =>
                            GetPropertyValue(l, SystemInfoConstants.PartitionOfLogicalDisk).Contains(partitionOfDisk)
                            && GetPropertyValue(l, SystemInfoConstants.LogicalDiskOfPartition).EndsWith("\"" + p.Drive + "\"")));
                        // Free and used space are the sums over the matched partitions only; a
                        // disk with no matched partitions reports 0 for both.
                        diskInfo.FreeSpace = diskInfo.PartitionList.Sum(p => p.Free);
                        diskInfo.UsedSpace = diskInfo.PartitionList.Sum(p => p.Used);
                        // Converts the raw byte count to decimal gigabytes as drive makers label
                        // them.
                        diskInfo.PhysicalCapacityInGB = ConvertToManufactureSize(diskInfo.Capacity);
                        // Without a matching serial the media type, bus type and spindle speed
                        // stay at their defaults.
                        if(physicalDriveDict.ContainsKey(diskInfo.SerialNumber)) {
                            diskInfo.MediaType = physicalDriveDict[diskInfo.SerialNumber].MediaTypeName;
                            diskInfo.BusType = physicalDriveDict[diskInfo.SerialNumber].BusTypeName;
                            diskInfo.SpindleSpeed = physicalDriveDict[diskInfo.SerialNumber].SpindleSpeed;
                        }
                        else {
                            Logger.Debug(string.Format("could not map physical and logical drive with {0} serial number", diskInfo.SerialNumber, CultureInfo.InvariantCulture));
                        }

                        diskInfoList.Add(diskInfo);
                    }
                });

                return diskInfoList;
            }
        }

        /// <summary>
        /// One PartitionInfo per logical disk row with drive letter, file system format, free bytes
        /// and used bytes.
        /// </summary>
        public static List<PartitionInfo> GetLogicalDiskInfo {
            get {
                List<PartitionInfo> logicalDiskInfoList = new List<PartitionInfo>();

                Tryblock.Run(() => {
                    foreach(var item in (GetWmiCollection(SystemInfoConstants.LogicalDisk) ?? new List<WmiManagementItem>())) {
                        PartitionInfo logicalDiskInfo = new PartitionInfo();

                        logicalDiskInfo.Drive = GetPropertyValue(item, SystemInfoConstants.DriveLetter);
                        logicalDiskInfo.Format = GetPropertyValue(item, SystemInfoConstants.Format);

                        long resultLong = 0; long freeSize = 0;
                        logicalDiskInfo.Free = Int64.TryParse(GetPropertyValue(item, SystemInfoConstants.PartitionFreeSpace), out freeSize) ? freeSize : 0;
                        // If the size does not parse, Used keeps its default. If only the free
                        // space fails to parse, freeSize stays 0 and Used equals the full size.
                        if(Int64.TryParse(GetPropertyValue(item, SystemInfoConstants.PartitionSize), out resultLong)) {
                            logicalDiskInfo.Used = resultLong - freeSize;//because the unit is Byte, so here make logical subtraction
                        }

                        logicalDiskInfoList.Add(logicalDiskInfo);
                    }
                });

                return logicalDiskInfoList;
            }
        }

        /// <summary>
        /// One SoftwareItem per software feature row.
        /// </summary>
        public static List<SoftwareItem> GetInstalledSoftware {
            get {
                List<SoftwareItem> softwareItemList = new List<SoftwareItem>();

                Tryblock.Run(() => {
                    foreach(var item in (GetWmiCollection(SystemInfoConstants.SoftwareFeature) ?? new List<WmiManagementItem>())) {
                        var softwareItem = new SoftwareItem();
                        softwareItem.ApplicationName = GetPropertyValue(item, SystemInfoConstants.ApplicationName);
                        string installDate = GetPropertyValue(item, SystemInfoConstants.InstallDate);
                        DateTime resultDate = new DateTime();
                        // DateTime.TryParse uses the current culture; text it cannot read leaves
                        // InstallDate at its default, and LastTimeUsed below is kept as raw text.
                        if(DateTime.TryParse(installDate, out resultDate)) {
                            softwareItem.InstallDate = resultDate;
                        }
                        softwareItem.LastTimeUsed = GetPropertyValue(item, SystemInfoConstants.LastTimeUsed);
                        softwareItem.VendorName = GetPropertyValue(item, SystemInfoConstants.VendorName);
                        softwareItem.Version = GetPropertyValue(item, SystemInfoConstants.SoftwareVersion);
                        softwareItemList.Add(softwareItem);
                    }
                });

                return softwareItemList;
            }
        }

        /// <summary>
        /// The computer model from GetSystemModel with surrounding whitespace removed.
        /// </summary>
        public static string PlatformName {
            get {
                return GetSystemModel().Trim();
            }
        }

        /// <summary>
        /// Returns the cached lob value when it is non-empty; otherwise derives a line-of-business
        /// name from the system manufacturer and model.
        /// </summary>
        public static LobInfo GetBiosLob {
            get {
                LobInfo lobInfo = new LobInfo();

                if(!String.IsNullOrEmpty(lob)) {
                    lobInfo.Lob = lob;
                }
                else {
                    Tryblock.Run(() => {
                        // A manufacturer containing "alienware" in any letter case is mapped from
                        // that word; all others are mapped from the platform model name.
                        if(GetPropertyValue(SystemInfoConstants.ComputerSystems[0], "Manufacturer").ToLower().Contains("alienware")) {
                            lobInfo.Lob = SystemQueryHelper.ValidateFixProductName("alienware");
                        }
                        else {
                            lobInfo.Lob = SystemQueryHelper.ValidateFixProductName(PlatformName);
                        }
                    });
                }

                return lobInfo;
            }
        }
        #endregion

        /// <summary>
        /// Maps a product name to a line-of-business name using the comma-separated LOBRange
        /// setting of key=value pairs. The name is upper-cased invariantly and stripped of spaces,
        /// then checked for each key as a case-sensitive substring, and the first matching entry in
        /// setting order wins. For example, with a setting "ABC=Line A", the name "abc 12" becomes
        /// "ABC12", contains "ABC" and returns "Line A".
        /// </summary>
        public static string ValidateFixProductName(string productName) {
            string upperProductName = productName == null ? String.Empty : productName.ToUpperInvariant();
            string retName = string.Empty;
            string[] pEntries = Settings.Default.LOBRange.Split(',');
            foreach(var textProd in pEntries) {
                var textEntry = textProd.Split('=');
                if(textEntry.Length >= 2) {
                    // Keys are not trimmed or upper-cased, so a key written with a leading space
                    // or in lower case can never match the space-free upper-case name.
                    if(upperProductName.Replace(" ", String.Empty).Contains(textEntry[0])) {
                        retName = textEntry[1].Trim();
                        break;
                    }
                }
            }
            // A matched entry with an empty value falls through, and the original name is returned
            // unchanged, including null.
            if(!String.IsNullOrEmpty(retName))
                return retName;

            return productName;
        }

        /// <summary>
        /// Lazily creates a caching facility around the live WMI facility on first read and keeps
        /// it in the static field. Assigning a value replaces the facility used by every later
        /// query, and assigning null makes the next read build a fresh cache.
        /// </summary>
        public static IWmiFacility WmiFacilityInstance {
            get {
                IWmiFacility retVal = wmiFacilityInstance;
                if(retVal == null) {
                    retVal = new CachedWmiFacility(new WmiFacility());
                }
                wmiFacilityInstance = retVal;
                return retVal;
            }
            set {
                wmiFacilityInstance = value;
            }
        }

        #region private section
        /// <summary>
        /// Runs WMI queries directly and converts each ManagementObject into a WmiManagementItem
        /// through SystemInfoAdapter.
        /// </summary>
        class WmiFacility : IWmiFacility {
            public List<WmiManagementItem> ExecuteQuery(string query) {
                // col is a deferred iterator: each enumeration of it starts a new search.
                IEnumerable<ManagementObject> col = GetWmiCollectionCore(query);
                List<WmiManagementItem> result = SystemInfoAdapter.AdaptWmiCollection(col);

                foreach(var item in col) {
                    item.Dispose();
                }

                return result;
            }
            public List<WmiManagementItem> ExecuteQuery(string query, string wmiNamespace) {
                IEnumerable<ManagementObject> col = GetWmiCollectionCore(query, wmiNamespace);
                List<WmiManagementItem> result = SystemInfoAdapter.AdaptWmiCollection(col);

                foreach(var item in col) {
                    item.Dispose();
                }

                return result;
            }

            /// <summary>
            /// An iterator method, so the searcher is created only when enumeration starts, and
            /// both it and the result collection are disposed when enumeration ends or is
            /// abandoned.
            /// </summary>
            static IEnumerable<ManagementObject> GetWmiCollectionCore(string wmiQuery) {
                using(ManagementObjectSearcher searcher = new ManagementObjectSearcher(wmiQuery)) {
                    using(ManagementObjectCollection mob = searcher.Get()) {
                        foreach(ManagementObject results in mob) {
                            yield return results;
                        }
                    }
                }
            }
            /// <summary>
            /// Same as the single-argument overload, but runs the query in the given WMI namespace.
            /// </summary>
            static IEnumerable<ManagementObject> GetWmiCollectionCore(string wmiQuery, string wmiNamespace) {
                //Specify the namespace and query to run.
                using(ManagementObjectSearcher searcher = new ManagementObjectSearcher(wmiNamespace, wmiQuery)) {
                    using(ManagementObjectCollection mob = searcher.Get()) {
                        foreach(ManagementObject results in mob) {
                            yield return results;
                        }
                    }
                }
            }

            /// <summary>
            /// Same mapping as the outer ValidateFixProductName, using the same LOBRange setting
            /// and first-match rule.
            /// </summary>
            public static string ValidateFixProductName(string productName) {
                string upperProductName = productName == null ? String.Empty : productName.ToUpperInvariant();
                string retName = string.Empty;
                string[] pEntries = Settings.Default.LOBRange.Split(',');
                foreach(var textProd in pEntries) {
                    var textEntry = textProd.Split('=');
                    if(textEntry.Length >= 2) {
                        if(upperProductName.Replace(" ", String.Empty).Contains(textEntry[0])) {
                            retName = textEntry[1].Trim();
                            break;
                        }
                    }
                }
                if(!String.IsNullOrEmpty(retName))
                    return retName;

                return productName;
            }
        }
        /// <summary>
        /// Decorates another facility with a thread-safe cache keyed by the query text, or by the
        /// query and namespace for the two-argument overload. Results never expire, so a query's
        /// first answer is reused for the life of this instance.
        /// </summary>
        class CachedWmiFacility : IWmiFacility {
            public CachedWmiFacility(IWmiFacility wmi) {
                this.wmi = wmi;
                this.cachedResult = new ConcurrentDictionary<string, List<WmiManagementItem>>();
            }

            public List<WmiManagementItem> ExecuteQuery(string query) {
                string cachedKey = query;

                List<WmiManagementItem> results = new List<WmiManagementItem>();
                List<WmiManagementItem> retVal = new List<WmiManagementItem>();

                // Two threads can both miss here and both run the query; GetOrAdd keeps whichever
                // list was stored first and both return that one.
                if(!cachedResult.ContainsKey(cachedKey)) {
                    var actual = wmi.ExecuteQuery(query);
                    retVal = cachedResult.GetOrAdd(cachedKey, actual);
                }
                else {
                    retVal = cachedResult[cachedKey];
                }

                if(retVal != null) {
                    // Array.Clone is shallow, so callers get their own list they can change
                    // without touching the cache, but the items inside are the same shared
                    // objects.
                    results = (retVal.ToArray().Clone() as WmiManagementItem[]).ToList();
                }
                // A null result from the wrapped facility is still cached, but callers get an
                // empty list instead.
                return results;
            }
            public List<WmiManagementItem> ExecuteQuery(string query, string wmiNamespace) {
                // The namespace joins the key so the same query against different namespaces is
                // cached separately.
                string cachedKey = String.Format("{0},{1}", query, wmiNamespace);

                List<WmiManagementItem> results = new List<WmiManagementItem>();
                List<WmiManagementItem> retVal = new List<WmiManagementItem>();

                if(!cachedResult.ContainsKey(cachedKey)) {
                    var actual = wmi.ExecuteQuery(query, wmiNamespace);
                    retVal = cachedResult.GetOrAdd(cachedKey, actual);
                }
                else {
                    retVal = cachedResult[cachedKey];
                }

                if(retVal != null) {
                    results = (retVal.ToArray().Clone() as WmiManagementItem[]).ToList();
                }
                return results;
            }

            private IWmiFacility wmi;
            private ConcurrentDictionary<string, List<WmiManagementItem>> cachedResult;
        }

        /// <summary>
        /// All logging in this class goes through the plugin singleton's log.
        /// </summary>
        internal static ILog Logger {
            get {
                return Plugin.Instance.Log;
            }
        }

        /// <summary>
        /// Estimates the screen diagonal in whole inches from the monitor's maximum image width and
        /// height read from the root\wmi namespace. If either value is missing or unparsable the
        /// diagonal stays 0 and 0 is returned. For example, 34 and 19 give a diagonal of about
        /// 38.95 cm, 15.33 inches after dividing by 2.54, and 15 after adding 0.5 and truncating.
        /// </summary>
        public static int GetScreenInch {
            get {
                string cmVertical = GetPropertyValue(SystemInfoConstants.MonitorMaxVerticalImageSize[0], SystemInfoConstants.MonitorMaxVerticalImageSize[1], @"\\root\wmi");
                string cmHorizontal = GetPropertyValue(SystemInfoConstants.MonitorMaxHorizontalImageSize[0], SystemInfoConstants.MonitorMaxHorizontalImageSize[1], @"\\root\wmi");
                double vertical = 0.0;
                double horizontal = 0.0;
                double diagonal = 0.0;
                try {
                    // Parsed with a fixed en-US culture so a dot decimal separator works whatever
                    // the user's culture is.
                    vertical = double.Parse(cmVertical, new CultureInfo("en-US"));
                    horizontal = double.Parse(cmHorizontal, new CultureInfo("en-US"));
                    diagonal = Math.Sqrt(vertical * vertical + horizontal * horizontal);
                }
                catch(ArgumentNullException argNullEx) {
                    Logger.Debug(argNullEx.Message);
                    Logger.Debug("Get screen inch is not been supported, skip it.");
                }
                catch(FormatException formatEx) {
                    Logger.Info(formatEx.Message);
                }
                catch(OverflowException overflowEx) {
                    Logger.Info(overflowEx.Message);
                }
                //convert from cm to inch and round the number.
                return (Int32)((diagonal / 2.54) + 0.5);
            }
        }

        /// <summary>
        /// Maps the system type to a form factor: "2" means notebook, further refined to
        /// convertible when the extended type is one of the two listed values; any other value,
        /// including missing, means desktop.
        /// </summary>
        public static FormFactor GetSystemType {
            get {
                FormFactor computerType;
                string formFactor = GetPropertyValue(SystemInfoConstants.ComputerSystems[0], "PCSystemType");
                if("2".Equals(formFactor, StringComparison.OrdinalIgnoreCase)) {
                    computerType = FormFactor.NoteBook;
                    // Only the refinement runs inside Tryblock.Run, so if it stops early the
                    // notebook value already set is kept.
                    Tryblock.Run(() => {
                        string pcSystemTypeEx = GetPropertyValue(SystemInfoConstants.ComputerSystems[0], "PCSystemTypeEx");
                        if(new[] { "8", "11" }.Contains(pcSystemTypeEx))//convertible or 2n1
                        {
                            computerType = FormFactor.Convertible;
                        }
                        Logger.Debug("PCSystemTypeEx is: " + pcSystemTypeEx);
                    });
                }
                else {
                    computerType = FormFactor.Desktop;
                }
                return computerType;
            }
        }

        /// <summary>
        /// Starts from an empty list so that an early stop inside Tryblock.Run yields an empty
        /// list; the default cached facility never yields null.
        /// </summary>
        public static List<WmiManagementItem> GetWmiCollection(string wmiQuery) {
            List<WmiManagementItem> result = new List<WmiManagementItem>();
            Tryblock.Run(() => {
                result = WmiFacilityInstance.ExecuteQuery(wmiQuery);
            });
            return result;
        }

        public static List<WmiManagementItem> GetWmiCollection(string wmiQuery, string wmiNamespace) {
            List<WmiManagementItem> result = new List<WmiManagementItem>();
            Tryblock.Run(() => {
                result = WmiFacilityInstance.ExecuteQuery(wmiQuery, wmiNamespace);
            });
            return result;
        }

        /// <summary>
        /// True when any device ID, upper-cased, contains either of the two listed product ID
        /// markers; false when none does or no devices are returned.
        /// </summary>
        public static bool Has3DCamera() {
            var detectedDevices = GetWmiCollection(SystemInfoConstants.DeviceIDs);
            foreach(var device in detectedDevices) {
                string deviceID = GetPropertyValue(device, "DeviceID");
                if(deviceID.ToUpper().Contains("&PID_0A66") || deviceID.ToUpper().Contains("&PID_0A80")) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reads the model from the class and property named in ComputerSystemModels; on failure it
        /// logs an error and returns the empty string, but a query with no rows returns null.
        /// </summary>
        public static string GetSystemModel() {
            string model = string.Empty;
            Tryblock.Run(() => {
                model = GetPropertyValue(
                    SystemInfoConstants.ComputerSystemModels[0], SystemInfoConstants.ComputerSystemModels[1]);
            }, Logger, ex => {
                Logger.Error("[GetSystemModel] get SystemModel failed.");
            });
            return model;
        }

        /// <summary>
        /// Takes the tag from the first class and property pair in Win32Bioses and falls back to
        /// ComputerSystemProducts when that is empty. If both are empty it throws inside the block
        /// so the error handler logs it, and the empty or null value read last is returned.
        /// </summary>
        public static string GetServiceTag() {
            string strServiceTag = string.Empty;
            Tryblock.Run(() => {
                strServiceTag = GetPropertyValue(
                        SystemInfoConstants.Win32Bioses[0], SystemInfoConstants.Win32Bioses[1]);
                if(string.IsNullOrEmpty(strServiceTag)) {
                    strServiceTag = GetPropertyValue(
                            SystemInfoConstants.ComputerSystemProducts[0], SystemInfoConstants.ComputerSystemProducts[1]);
                }
                if(string.IsNullOrEmpty(strServiceTag)) {
                    throw new ApplicationException("ServiceTag is NULL");
                }
            }, Logger, ex => {
                // Only the empty-tag case is logged here; other exceptions reach this handler
                // without being logged by it.
                if(ex is ApplicationException) {
                    Logger.Error(ex.Message);
                }
            });
            return strServiceTag;
        }

        /// <summary>
        /// Keys are upper-case model prefixes. No key is a prefix of another, so at most one key
        /// can match any given model and the order of lookup does not change the result.
        /// </summary>
        private static void IniDiskManufacturerMap() {
            diskMenufactureMap = new Dictionary<string, string>();
            diskMenufactureMap.Add("ST", CommonConstants.Seagate);
            diskMenufactureMap.Add("H", CommonConstants.Hitachi);
            diskMenufactureMap.Add("DIAMONDMAX", CommonConstants.Maxtor);
            diskMenufactureMap.Add("FIREBALL", CommonConstants.Maxtor);
            diskMenufactureMap.Add("WD", CommonConstants.WesternDigital);
            diskMenufactureMap.Add("SP", CommonConstants.Samsung);
            diskMenufactureMap.Add("SV", CommonConstants.Samsung);
        }

        /// <summary>
        /// Builds a query for a single property of a class through the SelectFrom format and
        /// returns that property from the first row. No rows gives null, while a row lacking the
        /// property gives an empty string.
        /// </summary>
        public static string GetPropertyValue(string wmiClass, string property) {
            string value = null;
            Tryblock.Run(() => {
                List<WmiManagementItem> collection = GetWmiCollection(StringUtil.Format(CommonConstants.SelectFrom, property, wmiClass));
                if(collection != null && collection.Count > 0) {
                    var item = collection[0];
                    value = GetPropertyValue(item, property);
                }
            });
            return value;
        }

        /// <summary>
        /// Same as the public overload, but queries the given WMI namespace.
        /// </summary>
        private static string GetPropertyValue(string wmiClass, string property, string wmiNamespace) {
            string value = null;
            Tryblock.Run(() => {
                List<WmiManagementItem> collection = GetWmiCollection(StringUtil.Format(CommonConstants.SelectFrom, property, wmiClass), wmiNamespace);
                if(collection != null && collection.Count > 0) {
                    var item = collection[0];
                    value = GetPropertyValue(item, property);
                }
            });
            return value;
        }

        /// <summary>
        /// Returns the value of the first property whose name matches exactly, including letter
        /// case, or an empty string when there is none.
        /// </summary>
        private static string GetPropertyValue(WmiManagementItem wmiManagementItem, string property) {
            string result = string.Empty;

            Tryblock.Run(() => {
                var triplet = wmiManagementItem.WmiProperties.Where(q => q.Name == property).FirstOrDefault();
                if(triplet != null) {
                    result = triplet.Value;
                }
            });
            return result;
        }

        /// <summary>
        /// Matches the trimmed, upper-cased model against the prefix table; for example "WDC
        /// WD10EZEX" starts with "WD" and maps to Western Digital. An empty or unmatched model
        /// gives UnknownValue.
        /// </summary>
        private static string RetrieveDiskManufacture(string diskModel) {
            string retVal = CommonConstants.UnknownValue;
            if(!string.IsNullOrEmpty(diskModel)) {
                diskModel = diskModel.Trim();
                var key = diskMenufactureMap.Keys.FirstOrDefault(s => diskModel.ToUpperInvariant().StartsWith(s, StringComparison.Ordinal));
                if(!string.IsNullOrEmpty(key)) {
                    retVal = diskMenufactureMap[key];
                }
            }

            return retVal;
        }

        /// <summary>
        /// Converts bytes to decimal gigabytes: sizes below 1000^4 bytes are rounded and larger
        /// ones are floored. For example, 500107862016 bytes gives 500.1 and rounds to 500, while
        /// 2000398934016 gives 2000.4 and floors to 2000.
        /// </summary>
        private static int ConvertToManufactureSize(long capacity) {
            const double PT = 1000.0 * 1000.0 * 1000.0 * 1000.0;
            const double GB = 1000.0 * 1000.0 * 1000.0;

            int retVal = 0;          

            // capacity / PT is a double, and the int cast truncates it, so the test is true only
            // from exactly 1000^4 bytes upward.
            if((int)(capacity / PT) > 0)
            {
                retVal = (int)Math.Floor(capacity / GB);
            }
            else {
                retVal = (int)Math.Round(capacity / GB);
            }

            return retVal;
        }

        /// <summary>
        /// Returns when out-of-box setup finished, or a fixed default when it cannot be read. On OS
        /// version 6.2 or later it reads a binary registry timestamp; on earlier versions it uses
        /// the last write time of a settings-named file that contains the completion flag line.
        /// </summary>
        public static DateTime GetOOBECompleteDate() {
            DateTime oobeDateTime = new DateTime(2014, 1, 1, 0, 0, 0);
            Version win8_0Version = new Version(6, 2);
            if(Environment.OSVersion.Version >= win8_0Version) {
                RegistryKey localMachineRegistry = null;
                RegistryKey regkey = null;
                Tryblock.Run(() => {
                    // Opens the registry view matching the OS bitness so a 32-bit process still
                    // reads the 64-bit hive on a 64-bit OS.
                    localMachineRegistry = RegistryKey.OpenBaseKey(
                        RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);

                    regkey = localMachineRegistry.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\OOBE\Stats", false);

                    byte[] dateValue = regkey.GetValue("EndTimeStamp") as byte[];
                    string dateValueStr = BitConverter.ToString(dateValue).Replace("-", " ");
                    if(dateValue != null) {
                        Logger.Debug("Registry date value is: " + dateValueStr);
                    }
                    else {
                        Logger.Debug("binary is NULL");
                        return;
                    }
                    // The year is bytes 0 and 1 read low byte first; month, day, hour and minute
                    // come from bytes 2, 6, 8 and 10, and seconds are always 0.
                    oobeDateTime = new DateTime(
                        dateValue[0] + dateValue[1] * 256,
                        dateValue[2],
                        dateValue[6],
                        dateValue[8],
                        dateValue[10],
                        0);/*last paramater is seconds, but not MSEC*/
                    Logger.Debug("OOBE complete date equals: " + oobeDateTime);
                });
                // Closed after the block, so the keys are released even when the block stopped
                // early.
                regkey?.Close();
                localMachineRegistry?.Close();
            }
            else {
                string oobeDoneFile = Settings.Default.OOBEDoneFile;
                string oobeCompleteFlag = Settings.Default.OOBECompleteFlag;
                Tryblock.Run(() => {
                    // The file is copied to a temporary file and read from the copy, while its
                    // timestamp is taken from the original.
                    string copyTemp = Path.GetTempFileName();
                    if(File.Exists(oobeDoneFile)) {
                        File.Copy(oobeDoneFile, copyTemp, true);
                        File.SetAttributes(copyTemp, FileAttributes.Normal);
                        using(StreamReader sr = new StreamReader(copyTemp)) {
                            while(!sr.EndOfStream) {
                                string statLine = sr.ReadLine().Trim();
                                // The comparison ignores letter case and applies to each trimmed
                                // line; the first matching line ends the scan.
                                if(string.Compare(statLine, oobeCompleteFlag, true) == 0) {
                                    FileInfo logFileInfo = new FileInfo(oobeDoneFile);
                                    oobeDateTime = logFileInfo.LastWriteTime;
                                    break;
                                }
                            }
                        }
                    }
                    // Runs whether or not the source file exists, since GetTempFileName already
                    // created the temporary file.
                    File.Delete(copyTemp);
                });
            }
            return oobeDateTime;
        }

        /// <summary>
        /// Returns the free bytes of the partition whose drive is exactly "C:", matched
        /// case-sensitively; if several match the last one wins, and 0 is returned when none does.
        /// </summary>
        public static long GetFreeDiskSpaceOfC() {
            long freeDiskSpaceOfC = 0;
            var partitions = SystemQueryHelper.GetLogicalDiskInfo;
            if(partitions != null) {
                partitions.ForEach(p => {
                    if(p.Drive == "C:") {
                        freeDiskSpaceOfC = p.Free;
                    }
                });
            }

            return freeDiskSpaceOfC;
        }

        /// <summary>
        /// Runs the full storage query and returns the media type of the first disk that holds a
        /// "C:" partition in any letter case, or an empty string when none does.
        /// </summary>
        public static string GetMediaTypeOfC() {
            string mediaTypeOfC = string.Empty;
            var volumeInfos = SystemQueryHelper.GetStorageInfo;
            if(volumeInfos != null) {
                foreach(var d in volumeInfos) {
                    if(d.PartitionList.Exists(e => e.Drive.ToUpper() == "C:")) {
                        mediaTypeOfC = d.MediaType;
                        break;
                    }
                }
            }

            return mediaTypeOfC;
        }
        #endregion
        /// <summary>
        /// Model prefix to manufacturer name, filled once by the static constructor.
        /// </summary>
        private static IDictionary<string, string> diskMenufactureMap;
        /// <summary>
        /// Backing field for WmiFacilityInstance; null until first read or until set.
        /// </summary>
        private static IWmiFacility wmiFacilityInstance;

        /// <summary>
        /// Reads the raw SMBIOS table from root\wmi and walks its structures to find the first one
        /// whose type byte equals the marker. The two bytes at offsets 8 and 9 of that structure,
        /// with offset 9 as the high byte, form a 16-bit id written as four hex digits; for example
        /// 0x12 and 0x34 give "1234". A found id is cached, while a miss leaves the cache empty so
        /// the next call scans again.
        /// </summary>
        private static string GetBiosId() {
            if(!string.IsNullOrEmpty(biosId)) {
                return biosId;
            }
            byte[] BiosArray = new byte[2];
            UInt32 BiosArraySize = 0;
            Int16 id = 0;

            Tryblock.Run(() => {
                ManagementClass mc = new ManagementClass(@"\\root\wmi:MSSMBios_RawSMBiosTables");
                EnumerationOptions enOp = new EnumerationOptions();
                enOp.EnumerateDeep = true;
                // If several instances are returned, the data and size of the last one are used.
                foreach(ManagementObject mo in mc.GetInstances(enOp)) {
                    BiosArray = (byte[])mo.Properties["SMBiosData"].Value;
                    BiosArraySize = (UInt32)mo.Properties["Size"].Value;
                }
                for(int i = 0; i < BiosArraySize; i += 2) {
                    if(BiosArray[i] == 0xD0) {
                        int highByte = BiosArray[i + 9];
                        int lowByte = BiosArray[i + 8];
                        id = (Int16)(highByte * 256 + lowByte);
                        //convert int to Hex string
                        biosId = id.ToString("X4");
                        // This return leaves only the lambda; the method then returns the id just
                        // cached.
                        return;
                    }
                    else {
                        // Skips the structure's formatted area using the length at offset 1, then
                        // its string area up to the double zero; the loop's step of 2 then moves
                        // past that double zero to the next structure.
                        i = i + BiosArray[i + 1];
                        while(BiosArray[i] != 0 || BiosArray[i + 1] != 0) {
                            i++;
                        }
                    }
                }
            });

            return biosId;
        }

        /// <summary>
        /// Cached SMBIOS identifier; empty means not yet found.
        /// </summary>
        private static string biosId;
        /// <summary>
        /// Line-of-business override checked first by GetBiosLob; when it is non-empty no query is
        /// made.
        /// </summary>
        private static string lob;
    }
}
