using System.ServiceModel;
using Torritix.Client.Framework.Security;
using Torritix.Tribbles.Plugins.ContentUpdate;

namespace Torritix.Tribbles.Plugins.ContentUpdate.Capabilities
{
    [ServiceContract]
    [AuthenticationRequired]
    public interface IContentUpdateCapabilitiesApi
    {
        UpdatingStatusEnum UpdateStatus
        {
            [OperationContract]
            get;
        }

        /// <summary>
        ///     Login to server for collecting CMS metadata.
        /// </summary>
        [OperationContract]
        void Login();

        /// <summary>
        ///     Logout from server.
        /// </summary>
        [OperationContract]
        void Logout(bool updatingApplication);
    }
}
