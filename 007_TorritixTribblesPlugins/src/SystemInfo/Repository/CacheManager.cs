/*
 * Serves machine details such as the service tag, BIOS, CPU, OS, memory and drive C from a
 * persisted storage record, and queries the system only when a value is missing. Each property
 * treats an empty string, zero or DateTime.MinValue as missing, calls SystemQueryHelper and writes
 * a non-missing result back with a per-field update call. The storage object is fetched once from
 * PluginContext and shared by all members. RefreshCacheIfExpired rebuilds the whole record when it
 * is older than the configured interval in days, or when there is none, then saves it in one call.
 */
using System;
using Torritix.Tribbles.Common.Logging;
using Torritix.Tribbles.Plugins.SystemInfo.Repository.Storage;
using PluginContext = Torritix.Tribbles.Plugins.PluginContext;
using Torritix.Tribbles.Plugins.SystemInfo.Properties;

namespace Torritix.Tribbles.Plugins.SystemInfo.Repository
{
    internal class CacheManager
    {
        /// <summary>
        /// Starts null and is filled on the first read of the property below, then reused by every
        /// member.
        /// </summary>
        private static SystemInfoStorage systemInfoStorage;
        private static SystemInfoStorage SystemInfoStorage
        {
            get
            {
                // If GetStorageInstance returns null, the field stays null and the next access
                // asks PluginContext again.
                if (systemInfoStorage == null)
                {
                    systemInfoStorage = PluginContext.GetStorageInstance();
                }

                return systemInfoStorage;
            }
        }

        /// <summary>
        /// Reads Plugin.Instance.Log on each access instead of keeping its own reference.
        /// </summary>
        internal static ILog Logger
        {
            get { return Plugin.Instance.Log; }
        }

        static CacheManager()
        {
        }

        /// <summary>
        /// The stored value wins. Only when it is empty is the system queried. A non-empty query
        /// result is persisted, so later reads skip the query. An empty result is returned without
        /// being stored, so the next read queries again.
        /// </summary>
        public static string ServiceTag
        {
            get
            {
                string result = SystemInfoStorage.Storage.ServiceTag;

                if (!string.IsNullOrEmpty(result))
                {
                    return result;
                }

                result = SystemQueryHelper.GetServiceTag();

                if (!string.IsNullOrEmpty(result))
                {
                    SystemInfoStorage.UpdateServiceTag(result);
                }

                return result;
            }
        }

        public static string Lob
        {
            get
            {
                string result = SystemInfoStorage.Storage.Lob;

                if (!string.IsNullOrEmpty(result))
                {
                    return result;
                }

                // The line of business is taken from the Lob member of the BIOS LOB query result.
                result = SystemQueryHelper.GetBiosLob.Lob;

                if (!string.IsNullOrEmpty(result))
                {
                    SystemInfoStorage.UpdateLob(result);
                }

                return result;
            }
        }

        public static string SystemModel
        {
            get
            {
                string result = SystemInfoStorage.Storage.SystemModel;

                if (!string.IsNullOrEmpty(result))
                {
                    return result;
                }

                result = SystemQueryHelper.GetSystemModel();

                if (!string.IsNullOrEmpty(result))
                {
                    SystemInfoStorage.UpdateModel(result);
                }

                return result;
            }
        }

        public static string BiosID
        {
            get
            {
                string result = SystemInfoStorage.Storage.BiosID;

                if (!string.IsNullOrEmpty(result))
                {
                    return result;
                }

                // BiosID and BiosVersion come from the same GetBiosInfo source but are cached and
                // persisted separately.
                result = SystemQueryHelper.GetBiosInfo.BiosID;

                if (!string.IsNullOrEmpty(result))
                {
                    SystemInfoStorage.UpdateBiosID(result);
                }

                return result;
            }
        }

        public static string OSVersion
        {
            get
            {
                string result = SystemInfoStorage.Storage.OSVersion;

                if (!string.IsNullOrEmpty(result))
                {
                    return result;
                }

                result = SystemQueryHelper.GetOSInfo.Version;

                if (!string.IsNullOrEmpty(result))
                {
                    SystemInfoStorage.UpdateOSVersion(result);
                }

                return result;
            }
        }

        public static string CPUName
        {
            get
            {
                string result = SystemInfoStorage.Storage.CPUName;

                if (!string.IsNullOrEmpty(result))
                {
                    return result;
                }

                result = SystemQueryHelper.GetCpuInfo.Name;

                if (!string.IsNullOrEmpty(result))
                {
                    SystemInfoStorage.UpdateCPUName(result);
                }

                return result;
            }
        }

        public static string BiosVersion
        {
            get
            {
                string result = SystemInfoStorage.Storage.BiosVersion;

                if (!string.IsNullOrEmpty(result))
                {
                    return result;
                }

                result = SystemQueryHelper.GetBiosInfo.Version;

                if (!string.IsNullOrEmpty(result))
                {
                    SystemInfoStorage.UpdateBiosVersion(result);
                }

                return result;
            }
        }

        /// <summary>
        /// Zero means missing, so a drive reporting 0 bytes free is queried again on every read and
        /// never stored. A stored non-zero value, say 10 GB, keeps being returned, even after the
        /// disk fills, until RefreshCacheIfExpired replaces it.
        /// </summary>
        public static long FreeDiskSpaceOfC
        {
            get
            {
                long result = SystemInfoStorage.Storage.FreeDiskSpaceOfC;

                if (result != 0)
                {
                    return result;
                }

                result = SystemQueryHelper.GetFreeDiskSpaceOfC();

                if (result != 0)
                {
                    SystemInfoStorage.UpdateFreeDiskSpaceOnC(result);
                }

                return result;
            }
        }

        public static string MediaTypeOfC
        {
            get
            {
                string result = SystemInfoStorage.Storage.MediaTypeOfC;

                if (!string.IsNullOrEmpty(result))
                {
                    return result;
                }

                result = SystemQueryHelper.GetMediaTypeOfC();

                if (!string.IsNullOrEmpty(result))
                {
                    SystemInfoStorage.UpdateMediaTypeOfC(result);
                }

                return result;
            }
        }

        /// <summary>
        /// Memory is held as whole gigabytes in an int. Zero means missing, as with the free disk
        /// space.
        /// </summary>
        public static int TotalSysemMemory
        {
            get
            {
                int result = SystemInfoStorage.Storage.TotalSystemMemory;

                if (result != 0)
                {
                    return result;
                }

                result = SystemQueryHelper.GetRamInfo.TotalPhysicalCapacityInGb;

                if (result != 0)
                {
                    SystemInfoStorage.UpdateTotalSysemMemory(result);
                }

                return result;
            }
        }

        /// <summary>
        /// DateTime.MinValue marks a date that has not been found yet, both in storage and from the
        /// query.
        /// </summary>
        public static DateTime OOBECompleteDate
        {
            get
            {
                DateTime result = SystemInfoStorage.Storage.OOBECompleteDate;

                if (result != DateTime.MinValue)
                {
                    return result;
                }

                result = SystemQueryHelper.GetOOBECompleteDate();

                if (DateTime.MinValue != result)
                {
                    SystemInfoStorage.UpdateOOBECompleteDate(result);
                }

                return result;
            }
        }

        /// <summary>
        /// Call this before relying on the properties when current values matter. The properties
        /// alone never replace a stored non-missing value.
        /// </summary>
        public static void RefreshCacheIfExpired()
        {
            var indexStorage = SystemInfoStorage.Storage;

            if (indexStorage != null)
            {
                // With the default interval of 3, a refresh 2.5 days ago gives 2.5 <= 3 and
                // returns. At 3.2 days the method goes on. Exactly 3.0 days still counts as fresh,
                // and a refresh time in the future gives negative days, which also counts as
                // fresh.
                if ((DateTime.Now - indexStorage.LastRefreshDateOfCache).TotalDays <=
                    Settings.Default.UpdateCacheInterval)
                {
                    return;
                }
            }

            // With no stored record, a new event is built with default field values, so every
            // field the queries below cannot fill stays at its missing value.
            if (indexStorage == null)
            {
                indexStorage = new SystemInfoStorageEvent();
            }

            // The query only decides whether a date exists. The value assigned comes from the
            // OOBECompleteDate property, which returns an already stored date in preference to the
            // queried one, or queries again and persists it.
            if (SystemQueryHelper.GetOOBECompleteDate() != DateTime.MinValue)
            {
                indexStorage.OOBECompleteDate = OOBECompleteDate;
            }

            int totalSysemMemory = SystemQueryHelper.GetRamInfo.TotalPhysicalCapacityInGb;
            // This rule holds for every field that follows: a field is overwritten only when its
            // query returns a non-missing value. Otherwise the previously stored value is kept.
            if (totalSysemMemory != 0)
            {
                indexStorage.TotalSystemMemory = totalSysemMemory;
            }

            string mediaTypeOfC = SystemQueryHelper.GetMediaTypeOfC();
            if (!string.IsNullOrEmpty(mediaTypeOfC))
            {
                indexStorage.MediaTypeOfC = mediaTypeOfC;
            }

            long freeDiskSpaceOfC = SystemQueryHelper.GetFreeDiskSpaceOfC();
            if (freeDiskSpaceOfC != 0)
            {
                indexStorage.FreeDiskSpaceOfC = freeDiskSpaceOfC;
            }

            string biosID = SystemQueryHelper.GetBiosInfo.BiosID;
            if (!string.IsNullOrEmpty(biosID))
            {
                indexStorage.BiosID = biosID;
            }

            string biosVersion = SystemQueryHelper.GetBiosInfo.Version;
            if (!string.IsNullOrEmpty(biosVersion))
            {
                indexStorage.BiosVersion = biosVersion;
            }

            string cpuName = SystemQueryHelper.GetCpuInfo.Name;
            if (!string.IsNullOrEmpty(cpuName))
            {
                indexStorage.CPUName = cpuName;
            }

            string systemModel = SystemQueryHelper.GetSystemModel();
            if (!string.IsNullOrEmpty(systemModel))
            {
                indexStorage.SystemModel = systemModel;
            }

            // Memory is queried and assigned a second time under the same zero rule, so the later
            // result is the one saved.
            int systemMemory = SystemQueryHelper.GetRamInfo.TotalPhysicalCapacityInGb;
            if (systemMemory != 0)
            {
                indexStorage.TotalSystemMemory = systemMemory;
            }

            string lob = SystemQueryHelper.GetBiosLob.Lob;
            if (!string.IsNullOrEmpty(lob))
            {
                indexStorage.Lob = lob;
            }

            string serviceTag = SystemQueryHelper.GetServiceTag();
            if (!string.IsNullOrEmpty(serviceTag))
            {
                indexStorage.ServiceTag = serviceTag;
            }

            string osVersion = SystemQueryHelper.GetOSInfo.Version;
            if (!string.IsNullOrEmpty(osVersion))
            {
                indexStorage.OSVersion = osVersion;
            }

            // The timestamp is set after all fields, so the interval is counted from this save.
            // UpdateStorage persists the whole record at once, unlike the single-field updates the
            // getters use.
            indexStorage.LastRefreshDateOfCache = DateTime.Now;
            SystemInfoStorage.UpdateStorage(indexStorage);

            // Every field is logged at debug level, including those that kept their earlier or
            // default values because a query came back missing.
            Logger.Debug("Cache updated.");
            Logger.Debug("[BiosID]: " + indexStorage.BiosID);
            Logger.Debug("[BiosVersion]: " + indexStorage.BiosVersion);
            Logger.Debug("[CPUName]: " + indexStorage.CPUName);
            Logger.Debug("[FreeDiskSpaceOfC]: " + indexStorage.FreeDiskSpaceOfC);
            Logger.Debug("[LastModifiedOfCache]: " + indexStorage.LastRefreshDateOfCache);
            Logger.Debug("[Lob]: " + indexStorage.Lob);
            Logger.Debug("[MediaTypeOfC]: " + indexStorage.MediaTypeOfC);
            Logger.Debug("[OOBECompleteDate]: " + indexStorage.OOBECompleteDate);
            Logger.Debug("[OSVersion]: " + indexStorage.OSVersion);
            Logger.Debug("[ServiceTag]: " + indexStorage.ServiceTag);
            Logger.Debug("[SystemModel]: " + indexStorage.SystemModel);
            Logger.Debug("[TotalSystemMemory]: " + indexStorage.TotalSystemMemory);
        }
    }
}
