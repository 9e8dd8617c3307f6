/*
 * Declares the WCF contract for reading hardware and operating system details. Each operation
 * takes no arguments and returns one info object, or a list where a machine can have several
 * disks, network adapters or graphics devices.
 */
using System.Collections.Generic;
using System.ServiceModel;
using Torritix.Client.Framework.Security;

namespace Torritix.Tribbles.Plugins.SystemInfo
{
    [ServiceContract]
    [AuthenticationRequired]
    public interface ISystemInfoCapabilitiesApi
    {
        [OperationContract]
        SummaryInfo GetSummary();

        [OperationContract]
        LobInfo GetBiosLob();

        [OperationContract]
        OSInfo GetOSInfo();

        [OperationContract]
        CpuInfo GetCpuInfo();

        [OperationContract]
        BiosInfo GetBiosInfo();

        [OperationContract]
        List<DiskInfo> GetStorageInfo();

        [OperationContract]
        List<NicInfo> GetNetworkInfo();

        [OperationContract]
        List<GraphicsInfo> GetGraphicsInfo();

        [OperationContract]
        PhysicalRamInfo GetRamInfo();
    }
}
