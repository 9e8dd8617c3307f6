/*
 * Wraps one AlbedexApptelemetryService, created on first use and reused afterwards, and passes
 * each logging call straight to it, returning the plugin's Response unchanged. Ping sends a
 * heartbeat only to learn whether the plugin can be reached: it turns the two connection failures
 * into false and logs them. Every public method goes through Proxy, so whichever call comes first
 * builds the service.
 */
using System;
using System.Reflection;
using System.ServiceModel;
using ALBEDEX.Plugin.Interface;
using Torritix.Tribbles.Plugins.AppTelemetry.Contracts;
using LearningCenterApp.Constants;
using LearningCenterApp.Utils.Log;

namespace LearningCenterApp.Repositories.AppTelemetry
{
    /// <summary>
    /// Sends the app's telemetry events through the AppTelemetry plugin.
    /// </summary>
    public class AlbedexAppTelemetryUtility
    {
        // The app's keys at the telemetry server are not part of the sources.
        private const string ApiKey = "PLACEHOLDER_API_KEY";
        private const string SecretKey = "PLACEHOLDER_SECRET_KEY";

        /// <summary>
        /// Null until the first read of Proxy.
        /// </summary>
        private AlbedexApptelemetryService service;

        private AlbedexApptelemetryService Proxy
        {
            get
            {
                if (service == null)
                {
                    // The service is tagged with this assembly's version, the key pair above and
                    // the shared service name.
                    service = new AlbedexApptelemetryService(Assembly.GetExecutingAssembly().GetName().Version.ToString(), ApiKey, SecretKey, BasicConstant.ServiceName);
                }
                return service;
            }
        }

        public Response LogClickEvent(string clickItemName, string itemName)
        {
            return Proxy.LogClickEvent(clickItemName, itemName);
        }

        public Response LogCustomEvent(string eventName, string eventData)
        {
            return Proxy.LogCustomEvent(eventName, eventData);
        }

        public Response LogHeartbeatEvent()
        {
            return Proxy.LogHeartbeatEvent();
        }

        public Response LogAppStartEvent()
        {
            return Proxy.LogAppStartEvent();
        }

        public Response LogAppEndEvent(string clickItemName, string itemName)
        {
            return Proxy.LogAppEndEvent(clickItemName, itemName);
        }

        /// <summary>
        /// Sends a heartbeat: the plugin answers when it is up.
        /// </summary>
        public bool Ping()
        {
            // Starts true; only the two exceptions caught below turn it false, and any other
            // exception reaches the caller.
            bool isOK = true;
            try
            {
                // The Response is ignored: only whether the call throws matters. The service
                // itself is built here if this is the first call.
                Proxy.LogHeartbeatEvent();
            }
            catch (EndpointNotFoundException e)
            {
                isOK = false;
                LogManager.Logger.Error(String.Format("Ping the AppTelemetry plugin failed. {0}", e.Message));
            }
            catch (AlbedexUnavailableException e)
            {
                isOK = false;
                LogManager.Logger.Error(String.Format("Ping the AppTelemetry plugin failed. {0}", e.Message));
            }
            return isOK;
        }
    }
}
