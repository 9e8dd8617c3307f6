/*
 * Keeps one cached record of system details (line of business, model, service tag, BIOS, OS, CPU,
 * disk, memory and OOBE date) and mirrors it to a file on disk. The constructor trims the path and
 * loads the file into a static record that every instance shares, so the most recently constructed
 * instance decides what is loaded. Each Update method writes one field into that record and then
 * saves the whole record through SaveToStorage under a lock. Empty, zero or MinValue inputs are
 * ignored, so these methods can set fields but never clear them.
 */
using Torritix.Client.Framework;
using Torritix.Tribbles.Common.Logging;
using System;
using System.Collections.Generic;
using System.IO;

namespace Torritix.Tribbles.Plugins.SystemInfo.Repository.Storage
{
    internal class SystemInfoStorage: Dictionary<string, SystemInfoStorageEvent>
    {

        #region Instance
        /// <summary>
        /// Static, so all instances read and write the same record, and each constructor overwrites
        /// it with what its own file held.
        /// </summary>
        private static SystemInfoStorageEvent systemInfoStorage = null;

        #endregion

        #region Log

        /// <summary>
        /// Looked up from the plugin singleton on every access, so logging uses whatever log the
        /// plugin exposes at that moment.
        /// </summary>
        private static ILog Logger
        {
            get
            {
                return Plugin.Instance.Log;
            }
        }

        #endregion

        #region Members

        #region Constructors

        /// <summary>
        /// An empty path makes loading return a blank record, and every save then logs an error and
        /// writes nothing.
        /// </summary>
        private string filePath = String.Empty;

        /// <summary>
        /// Per-instance lock that keeps saves made through UpdateStorage from overlapping.
        /// </summary>
        private object thisLock = new object();

        /// <summary>
        /// A null filePath throws at Trim, and a path such as " data.bin " is stored as "data.bin".
        /// </summary>
        public SystemInfoStorage(string filePath)
        {
            this.filePath = filePath.Trim();
            systemInfoStorage = LoadStorage();
        }

        #endregion

        /// <summary>
        /// Creates a blank record on first access if none was loaded, so callers always get a
        /// non-null object. The Update methods use the field directly and do not do this.
        /// </summary>
        public SystemInfoStorageEvent Storage
        {
            get
            {
                if (systemInfoStorage == null)
                {
                    systemInfoStorage = new SystemInfoStorageEvent();
                }

                return systemInfoStorage;
            }
        }

        #region Update Operations

        /// <summary>
        /// Null or empty input is ignored, so a blank value never overwrites a stored one.
        /// Otherwise the field is set, logged and the whole record is saved at once.
        /// </summary>
        public void UpdateLob(string lob)
        {
            if (String.IsNullOrEmpty(lob))
                return;

            systemInfoStorage.Lob = lob;
            Logger.Info("[UpdateLob] update lob to storage. lob = " + lob);
            UpdateStorage();
        }

        public void UpdateModel(string model)
        {
            if (String.IsNullOrEmpty(model))
                return;

            Logger.Info("[UpdateModel] update model to storage. model = " + model);
            systemInfoStorage.SystemModel = model;
            UpdateStorage();
        }

        public void UpdateServiceTag(string serviceTag)
        {
            if (String.IsNullOrEmpty(serviceTag))
                return;

            systemInfoStorage.ServiceTag = serviceTag;
            Logger.Info("[UpdateServiceTag] update ServiceTag to storage. ServiceTag = " + serviceTag);
            UpdateStorage();
        }

        public void UpdateBiosID(string biosID)
        {
            if (String.IsNullOrEmpty(biosID))
                return;

            systemInfoStorage.BiosID = biosID;
            Logger.Info("[BiosID] update BiosID to storage. BiosID = " + biosID);
            UpdateStorage();
        }

        public void UpdateOSVersion(string OSVersion)
        {
            if (String.IsNullOrEmpty(OSVersion))
                return;

            systemInfoStorage.OSVersion = OSVersion;
            Logger.Info("[OSVersion] update OSVersion to storage. OSVersion = " + OSVersion);
            UpdateStorage();
        }

        public void UpdateCPUName(string CPUName)
        {
            if (String.IsNullOrEmpty(CPUName))
                return;

            systemInfoStorage.CPUName = CPUName;
            Logger.Info("[CPUName] update CPUName to storage. CPUName = " + CPUName);
            UpdateStorage();
        }

        public void UpdateBiosVersion(string BiosVersion)
        {
            if (String.IsNullOrEmpty(BiosVersion))
                return;

            systemInfoStorage.BiosVersion = BiosVersion;
            Logger.Info("[BiosVersion] update BiosVersion to storage. BiosVersion = " + BiosVersion);
            UpdateStorage();
        }

        /// <summary>
        /// Only zero is skipped, so any nonzero value, including a negative one, is stored and
        /// saved.
        /// </summary>
        public void UpdateFreeDiskSpaceOnC(long FreeDiskSpaceOnC)
        {
            if (FreeDiskSpaceOnC == 0)
                return;

            systemInfoStorage.FreeDiskSpaceOfC = FreeDiskSpaceOnC;
            Logger.Info("[FreeDiskSpaceOfC] update FreeDiskSpaceOfC to storage. FreeDiskSpaceOfC = " + FreeDiskSpaceOnC);
            UpdateStorage();
        }

        public void UpdateMediaTypeOfC(string mediaType)
        {
            if (String.IsNullOrEmpty(mediaType))
                return;

            systemInfoStorage.MediaTypeOfC = mediaType;
            Logger.Info("[mediaType] update mediaType to storage. mediaType = " + mediaType);
            UpdateStorage();
        }

        /// <summary>
        /// DateTime.MinValue is the default of an unset DateTime, so it is treated as no date and
        /// ignored.
        /// </summary>
        public void UpdateOOBECompleteDate(DateTime oobeCompleteDate)
        {
            if (oobeCompleteDate == DateTime.MinValue)
                return;

            systemInfoStorage.OOBECompleteDate = oobeCompleteDate;
            Logger.Info("[OOBECompleteDate] update OOBECompleteDate to storage. OOBECompleteDate = " + oobeCompleteDate);
            UpdateStorage();
        }

        /// <summary>
        /// Zero, the int default, means no reading and is skipped.
        /// </summary>
        public void UpdateTotalSysemMemory(int TotalSysemMemory)
        {
            if (TotalSysemMemory == 0)
                return;

            systemInfoStorage.TotalSystemMemory = TotalSysemMemory;
            Logger.Info("[TotalSysemMemory] update TotalSysemMemory to storage. TotalSysemMemory = " + TotalSysemMemory);
            UpdateStorage();
        }

        #endregion

        /// <summary>
        /// Saves the shared record, and the lock keeps two saves from the same instance from
        /// writing the file at the same time.
        /// </summary>
        private void UpdateStorage()
        {
            lock (thisLock)
            {
                SaveToStorage(systemInfoStorage);
            }
        }

        /// <summary>
        /// Saves a record supplied by the caller without replacing the shared one, so Storage and
        /// later Update calls still see the old values.
        /// </summary>
        public void UpdateStorage(SystemInfoStorageEvent storage)
        {
            lock (thisLock)
            {
                SaveToStorage(storage);
            }
        }

        /// <summary>
        /// Returns a fresh empty record rather than null when the path is blank or the file is
        /// missing.
        /// </summary>
        private SystemInfoStorageEvent LoadStorage()
        {
            SystemInfoStorageEvent cache = new SystemInfoStorageEvent();
            if (String.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            {
                Logger.Debug("[LoadStorage]: local storage file is not exist");
                return cache;
            }

            // If loading fails, the failure callback passed here only logs at debug level, and the
            // empty record created above is what gets returned.
            Tryblock.Run(() =>
            {
                cache = Plugin.Instance.LoadDataFromFile<SystemInfoStorageEvent>(filePath);

            },
            Logger,
            (ex) =>
            {
                Logger.Debug("[LoadStorage]: Load local storage failed.");
            },
            null);
            // Logs three key fields whether or not the load succeeded.
            Logger.Info("[LoadStorage] load storage. lob = " + cache.Lob
                + ", model = " + cache.SystemModel + ", servicetag = " + cache.ServiceTag);

            return cache;
        }

        /// <summary>
        /// Public and not locked itself, unlike UpdateStorage. A null record or a blank path is
        /// logged as an error and nothing is written.
        /// </summary>
        public void SaveToStorage(SystemInfoStorageEvent storage)
        {
            if (String.IsNullOrEmpty(filePath) || storage == null)
            {
                Logger.Error("[SaveToStorage]: save to storage failed. File path of storage is empty.");
                return;
            }

            // Write failures reach the callback below, which logs an error.
            Tryblock.Run(() =>
            {
                Plugin.Instance.SaveDataToFile(storage, filePath);
            },
            Logger,
            (ex) =>
            {
                Logger.Error("[SaveToStorage]: Save to local cache failed.");
            },
            null);
        }

        #endregion
    }
}
