using System.Collections.Generic;
using System.ServiceModel;
using System.Threading.Tasks;
using LANLAREL.SDK;
using Torritix.Client.Framework.Security;
using Torritix.Tribbles.Plugins.Warranty.Contracts;
using RegistrationInfo = Torritix.Tribbles.Plugins.Warranty.Contracts.RegistrationInfo;

namespace Torritix.Tribbles.Plugins.Warranty.Capabilities
{
    [ServiceContract]
    [AuthenticationRequired]
    public interface IWarrantyCapabilityApi
    {
        /// <summary>
        ///     Client's UI culture name.
        /// </summary>
        string ClientLanguage { [OperationContract] get; [OperationContract] set; }

        /// <summary>
        ///     Determines if service tag is registered for a user.
        /// </summary>
        [OperationContract]
        Task<bool> IsUserRegistered(string serviceTag, string userName);

        /// <summary>
        ///     Gets registration information for a service tag and user.
        /// </summary>
        [OperationContract]
        Task<RegistrationInfo> GetRegistrationInfo(string serviceTag, string userName);

        /// <summary>
        ///     Determines if KickStart is installed on the client.
        /// </summary>
        [OperationContract]
        bool IsKickStartApplicationInstalled();

        /// <summary>
        ///     Gets warranty information for a service tag.
        /// </summary>
        [OperationContract]
        Task<IEnumerable<WarrantyInfo>> GetWarranties(string serviceTag);
    }
}
