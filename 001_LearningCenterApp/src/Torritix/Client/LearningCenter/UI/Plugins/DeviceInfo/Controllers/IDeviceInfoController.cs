/*
 * Contract for retrieving device information; its single method returns a bool to the caller.
 */
namespace Torritix.Client.LearningCenter.UI.Plugins.DeviceInfo.Controllers
{
    public interface IDeviceInfoController
    {
        bool RetrieveDeviceInfo();
    }
}
