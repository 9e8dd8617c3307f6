/*
 * WCF contract gated by AuthenticationRequired, whose one operation asynchronously returns a
 * string for the current machine. BeautyShotService blocks on its Result.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Threading.Tasks;
using Torritix.Client.Framework.Security;

namespace Torritix.Tribbles.Plugins.BeautyShot.Capabilities
{
    [ServiceContract()]
    [AuthenticationRequired()]
    public interface IBeautyShotCapabilityApi
    {
        [OperationContract]
        Task<String> GetBeautyShotOfCurrentMachine();
    }
}
