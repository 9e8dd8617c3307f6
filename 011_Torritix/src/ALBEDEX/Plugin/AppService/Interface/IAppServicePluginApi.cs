using System.ServiceModel;
using System.ServiceModel.Web;
using Torritix.Client.Framework.Security;

namespace ALBEDEX.Plugin.AppService.Interface
{
    [ServiceContract()]
    [AuthenticationRequired()]
    public interface IAppServicePluginApi
    {
        /// <summary>
        /// Gets the current sign in user
        /// </summary>
        /// <returns>teh current sign in user</returns>
        [OperationContract]
        string GetCurrentSignInUser();
    }
}
