/*
 * Wraps the help plugin's AppService behind a lazily created proxy and offers sign-in queries plus
 * a reachability check. Every method goes through Proxy, so the first call creates the service
 * object and later calls reuse it. The plain query passes every exception to the caller. Ping and
 * the out-parameter overload catch endpoint, unavailability and authentication failures, log them,
 * and turn them into a bool result or an empty string.
 */
using Torritix.Client.Framework;
using Torritix.Client.Framework.Security;
using LearningCenterApp.Utils;
using LearningCenterApp.Utils.Log;
using ALBEDEX.Plugin.Interface;
using System.ServiceModel;

namespace Torritix.Client.LearningCenter.UI.Plugins.AppService
{
    public class AlbedexAppServiceUtility
    {
        /// <summary>
        /// Name passed to the plugin service constructor; the beauty shot and warranty utilities
        /// use the same value.
        /// </summary>
        private const string helpServiceName = "Torritix Help & Support";

        private global::ALBEDEX.Plugin.Interface.AppService service;

        private global::ALBEDEX.Plugin.Interface.AppService Proxy
        {
            get
            {
                // Created on first use and then reused by every later call on this instance.
                if (service == null)
                {
                    service = new global::ALBEDEX.Plugin.Interface.AppService(helpServiceName);
                }
                return service;
            }
        }

        public string GetCurrentSignInUser()
        {
            // No exception handling here, so endpoint, unavailability or authentication failures
            // reach the caller.
            return Proxy.GetCurrentSignInUser();
        }

        /// <summary>
        /// Connect the ALBEDEX plugin to check the service about app service
        /// </summary>
        /// <returns></returns>
        public bool Ping()
        {
            bool success = true;
            try
            {
                Proxy.GetCurrentSignInUser();
            }
            catch (EndpointNotFoundException ex)
            {
                success = false;
                LogManager.Logger.Error("Ping the AppService plugin failed. " + ex.Message);
            }
            catch (AlbedexUnavailableException ex)
            {
                success = false;
                LogManager.Logger.Error("Ping the AppService plugin failed. " + ex.Message);
            }
            catch (AppAuthenticationException ex)
            {
                // A missing sign-in still shows that the plugin answered, so success stays true.
                // Exception types not listed here are not caught and propagate.
                LogManager.Logger.Error("Ping the AppService plugin: no user is signed in. " + ex.Message);
            }
            return success;
        }

        /// <summary>
        /// Get current user information via the help service
        /// </summary>
        /// <param name="isSigned">
        /// Whether the current user is signed in to the help application
        /// </param>
        /// <returns></returns>
        public string GetCurrentSignInUser(out bool isSigned)
        {
            // Starts true, and only an authentication failure clears it. An endpoint or
            // unavailability failure therefore returns an empty user while isSigned is still true.
            isSigned = true;
            string user = string.Empty;
            try
            {
                user = Proxy.GetCurrentSignInUser();
            }
            catch (EndpointNotFoundException ex)
            {
                LogManager.Logger.Error("GetCurrentSignInUser failed. " + ex.Message);
            }
            catch (AppAuthenticationException ex)
            {
                isSigned = false;
                LogManager.Logger.Error("GetCurrentSignInUser failed. " + ex.Message);
            }
            catch (AlbedexUnavailableException ex)
            {
                LogManager.Logger.Error("GetCurrentSignInUser failed. " + ex.Message);
            }
            return user;
        }
    }

}
