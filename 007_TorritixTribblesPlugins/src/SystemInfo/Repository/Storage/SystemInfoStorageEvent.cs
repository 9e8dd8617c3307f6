/*
 * A serializable record of cached system details that SystemInfoStorage loads from disk and saves
 * back.
 */
using System;

namespace Torritix.Tribbles.Plugins.SystemInfo.Repository.Storage
{
    [Serializable]
    public class SystemInfoStorageEvent
    {
        public string Lob { get; set; }

        public string ServiceTag { get; set; }

        public string SystemModel { get; set; }

        public string BiosID { get; set; }

        public string OSVersion { get; set; }

        public string CPUName { get; set; }

        public string BiosVersion { get; set; }

        /// <summary>
        /// Stays at the default of 0 when unset, and SystemInfoStorage treats 0 as no value.
        /// </summary>
        public long FreeDiskSpaceOfC { get; set; }

        public DateTime LastRefreshDateOfCache { get; set; }

        public string MediaTypeOfC { get; set; }

        public int TotalSystemMemory { get; set; }

        /// <summary>
        /// Defaults to DateTime.MinValue, which SystemInfoStorage's update skips as no date.
        /// </summary>
        public DateTime OOBECompleteDate { get; set; }
    }
}
