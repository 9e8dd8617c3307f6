/*
 * Wraps a lazily created named-pipe channel to the local IAppServicePluginApi service for the app
 * named at construction. The first use of Proxy builds the channel, and later calls reuse it.
 * GetCurrentSignInUser just forwards through that channel.
 */
using Core.Extensions.Helper;

namespace ALBEDEX.Plugin.Interface
{
    public class AppService : PluginServiceBase
    {
        const string baseUri = "net.pipe://localhost/{0}/AppService/IAppServicePluginApi";
        /// <summary>
        /// Static, so one lock serializes channel creation across all AppService instances, while
        /// each instance caches its own channel.
        /// </summary>
        static object lockObj = new object();
        ALBEDEX.Plugin.AppService.Interface.IAppServicePluginApi safeProxy;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="name"></param>
        public AppService(string name = Constants.Constant.DefaultAppName)
            : base(name) { }

        ALBEDEX.Plugin.AppService.Interface.IAppServicePluginApi Proxy
        {
            get
            {
                lock (lockObj)
                {
                    if (safeProxy != null) return safeProxy;
                    var finalUri = string.Format(baseUri, AppName);
                    try
                    {
                        safeProxy =
                            new Torritix.Client.Framework.Security.Client.ClientAgentFactory<ALBEDEX.Plugin.AppService.Interface.IAppServicePluginApi>(finalUri)
                            .CreateChannel();
                    }
                    catch (Torritix.Client.Framework.Security.Client.AppAuthenticationTimoutException e)
                    {
                        // Only an authentication timeout is translated here. Because safeProxy
                        // stays null, the next access tries to create the channel again.
                        throw new AlbedexUnavailableException();
                    }
                }
                return safeProxy;
            }
        }

        /// <summary>
        /// Gets the current sign in user
        /// </summary>
        /// <returns>current signed in user</returns>
        public string GetCurrentSignInUser()
        {
            return Proxy.GetCurrentSignInUser();
        }
    }
}

// Imported above; nothing from it is used.
namespace Core.Extensions.Helper
{
}
