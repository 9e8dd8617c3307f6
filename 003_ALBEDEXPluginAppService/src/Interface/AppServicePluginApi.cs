/*
 * Service contract implementation whose one call returns the WMI user lookup, including its null
 * on failure.
 */
namespace ALBEDEX.Plugin.AppService.Interface
{
    using ALBEDEX.Plugin.AppService.Features;

    public class AppServicePluginApi : IAppServicePluginApi
    {
        public string GetCurrentSignInUser()
        {
            return SystemManagement.GetUserName();
        }
    }
}
