using System.Collections.Generic;

using Torritix.Client.Framework;
using Torritix.Tribbles.Common.Logging;


using Client = Torritix.Tribbles.Plugins.SystemInfo.Repository.SystemQueryHelper;

namespace Torritix.Tribbles.Plugins.SystemInfo
{
    /// <summary>
    /// SystemInfoCapabilities api definitions
    /// </summary>
    public class SystemInfoCapabilitiesApi : ISystemInfoCapabilitiesApi
    {
        #region Public properties

        private static ILog Logger
        {
            get
            {
                return Plugin.Instance.Log;
            }
        }

        #endregion

        #region Implementation of ISystemInfoCapabilitiesApi

        /// <summary>
        /// Get cpu information of current platform.
        /// </summary>
        /// <returns>
        /// returns the data type of CpuInfo <see cref="CpuInfo"/>.
        /// </returns>
        public CpuInfo GetCpuInfo()
        {
            CpuInfo result = null;
            Tryblock.Run(() => { result = SystemInfoRepository.GetCpuInfo; });
            return result;
        }

        /// <summary>
        /// Get ram information of current platform.
        /// </summary>
        /// <returns>
        /// returns the data type of PhysicalRamInfo <see cref="PhysicalRamInfo"/>.
        /// </returns>
        public PhysicalRamInfo GetRamInfo()
        {
            PhysicalRamInfo result = null;
            Tryblock.Run(() => { result = SystemInfoRepository.GetRamInfo; });
            return result;
        }

        /// <summary>
        /// Get Graphics information of current platform.
        /// </summary>
        /// <returns>
        /// returns the data type of GraphicsInfo list <see cref="GraphicsInfo"/>.
        /// </returns>
        public List<GraphicsInfo> GetGraphicsInfo()
        {
            List<GraphicsInfo> result = null;
            Tryblock.Run(() => { result = SystemInfoRepository.GetGraphicsInfo; });
            return result;
        }

        /// <summary>
        /// Get Network/wireless adapter information of current platform.
        /// </summary>
        /// <returns>
        /// returns the data type of NicInfo list <see cref="NicInfo"/>.
        /// </returns>
        public List<NicInfo> GetNetworkInfo()
        {
            List<NicInfo> result = null;
            Tryblock.Run(() => { result = SystemInfoRepository.GetNetworkInfo; });
            return result;
        }

        /// <summary>
        /// Get storage information of current platform.
        /// </summary>
        /// <returns>
        /// returns the data type of DiskInfo list <see cref="DiskInfo"/>.
        /// </returns>
        public List<DiskInfo> GetStorageInfo()
        {
            List<DiskInfo> result = null;
            Tryblock.Run(() => { result = SystemInfoRepository.GetStorageInfo; });
            return result;
        }

        /// <summary>
        /// Get Bios inforamtion of current platform.
        /// </summary>
        /// <returns>
        /// returns the data type of BiosInfo <see cref="BiosInfo"/>.
        /// </returns>
        public BiosInfo GetBiosInfo()
        {
            BiosInfo result = null;
            Tryblock.Run(() => { result = SystemInfoRepository.GetBiosInfo; });
            return result;
        }

        /// <summary>
        /// Get Operating system information of current platform.
        /// </summary>
        /// <returns>
        /// returns the data type of OSInfo <see cref="OSInfo"/>.
        /// </returns>
        public OSInfo GetOSInfo()
        {
            OSInfo result = null;
            Tryblock.Run(() => { result = SystemInfoRepository.GetOSInfo; });
            return result;
        }

        /// <summary>
        /// Get system summary information of current platform.
        /// </summary>
        /// <returns>
        /// returns the data type of SummaryInfo <see cref="SummaryInfo"/>.
        /// </returns>
        public SummaryInfo GetSummary()
        {
            SummaryInfo result = null;
            Tryblock.Run(() => { result = SystemInfoRepository.GetSummary; });
            return result;
        }

		/// <summary>
		/// Get Bios LOB, such as CC, SP.
		/// </summary>
		/// <returns>
		/// returns the data type of LobInfo <see cref="LobInfo"/>.
		/// </returns>
		public LobInfo GetBiosLob()
		{
			LobInfo result = null;
			Tryblock.Run(() => { result = SystemInfoRepository.GetBiosLob; });
			return result;
		}

        #endregion
    }
}
