using Torritix.Client.Framework.Security.Client;
using Torritix.Client.Framework.Tasks;
using Torritix.MeldeTec.Common.Client;
using System.Collections.Generic;
using System.ServiceModel;
using Torritix.Tribbles.Plugins.SystemInfo;

namespace LANLAREL.SDK
{
    /// <summary>
    /// SystemInfoService provide methods for client application to query system info
    /// </summary>
    public class SystemInfoService
    {
        /// <summary>
        /// The safe proxy is a proxy to call WCF method to communicate with JALNENOR service.
        /// </summary>
        private ISystemInfoCapabilitiesApi safeProxy;
        
        /// <summary>
        /// The lockObj to make sure the JALNENOR proxy used by application is one instance.
        /// </summary>
        private static object lockObj = new object();

        private ISystemInfoCapabilitiesApi Proxy
        {
            get
            {
                lock (lockObj)
                {
                    if (safeProxy == null)
                    {
                        try
                        {
                            string baseUri = @"net.pipe://localhost/Torritix Foundation Services/SystemInfo/ISystemInfoCapabilitiesApi";
                            safeProxy = new ClientAgentFactory<ISystemInfoCapabilitiesApi>(baseUri).CreateChannel();
                        }
                        catch (AppAuthenticationTimoutException)
                        {
                            throw new LANLARELUnavailableException();
                        }
                    }

                    return safeProxy;
                }
            }
        }

        /// <summary>
        /// Get system summary information.
        /// </summary>
        /// <returns>System summary information</returns>
        public SummaryInfo GetSummary()
        {
            return Proxy.GetSummary();
        }

        /// <summary>
        /// Get LOB of the system
        /// </summary>
        /// <returns>LOB of the system</returns>
        public string GetLob()
        {
            var lob = Proxy.GetBiosLob();
            if (lob == null)
            {
                return string.Empty;
            }

            if (lob.Lob == null)
            {
                return string.Empty;
            }

            return lob.Lob;
        }

        /// <summary>
        /// Get OS infomation
        /// </summary>
        /// <returns>OS information</returns>
        public OSInfo GetOSInfo()
        {
            return Proxy.GetOSInfo();
        }

        /// <summary>
        ///  Get cpu infomation
        /// </summary>
        /// <returns>cpu information</returns>
        public CpuInfo GetCpuInfo()
        {
            return Proxy.GetCpuInfo();
        }

        /// <summary>
        /// Get bios infomation
        /// </summary>
        /// <returns>bios information</returns>
        public BiosInfo GetBiosInfo()
        {
            return Proxy.GetBiosInfo();
        }

        /// <summary>
        /// Get storage disk infomation
        /// </summary>
        /// <returns>storage disk information</returns>
        public List<DiskInfo> GetStorageInfo()
        {
            return Proxy.GetStorageInfo();
        }

        /// <summary>
        /// Get network device infomation
        /// </summary>
        /// <returns>network device information</returns>
        public List<NicInfo> GetNetworkInfo()
        {
            return Proxy.GetNetworkInfo();
        }

        /// <summary>
        /// Get graphics device infomation
        /// </summary>
        /// <returns>graphics device information</returns>
        public List<GraphicsInfo> GetGraphicsInfo()
        {
            return Proxy.GetGraphicsInfo();
        }

        /// <summary>
        /// Get ram infomation
        /// </summary>
        /// <returns>ram information</returns>
        public PhysicalRamInfo GetRamInfo()
        {
            return Proxy.GetRamInfo();
        }

        /// <summary>
        /// Get system service tag
        /// </summary>
        /// <returns>system service tag</returns>
        public string ServiceTag()
        {
            return Proxy.GetSummary().ServiceTag;
        }
    }
}

// Imported above; nothing from it is used.
namespace Torritix.MeldeTec.Common.Client
{
}
