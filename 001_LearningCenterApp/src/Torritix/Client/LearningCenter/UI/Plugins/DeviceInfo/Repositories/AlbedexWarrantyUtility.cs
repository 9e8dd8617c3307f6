/*
 * Queries warranty and registration data for a service tag through a lazily created plugin
 * WarrantyService proxy. Each of the three lookups passes through ExecuteActionWithoutException
 * twice: once to start the proxy call and once to read its Result. A failure at either step is
 * logged and becomes false or null instead of an exception. ClientLanguage and
 * IsKickStartApplicationInstalled call the proxy directly without that protection, and Ping uses a
 * ClientLanguage read as a reachability probe.
 */
using Torritix.Client.Framework;
using Torritix.Tribbles.Plugins.Warranty.Contracts;
using System;
using ALBEDEXWarranty = ALBEDEX.Plugin.Interface.WarrantyService;
using System.Collections.Generic;
using System.ServiceModel;
using ALBEDEX.Plugin.Interface;
using LearningCenterApp.Utils.Log;

namespace Torritix.Client.LearningCenter.UI.Plugins.DeviceInfo.Repositories
{
    public class AlbedexWarrantyUtility
    {
        private const string helpServiceName = "Torritix Help & Support";

        private ALBEDEXWarranty service;

        private ALBEDEXWarranty Proxy
        {
            get
            {
                if (service == null)
                {
                    service = new ALBEDEXWarranty(helpServiceName);
                }
                return service;
            }
        }

        /// <summary>
        /// If the action fails before assigning, the caller gets default(T), which is null for
        /// references and false for bool. Errors are logged at Error level with a fixed message and
        /// at Debug level with the message and inner exception.
        /// </summary>
        private static T ExecuteActionWithoutException<T>(Func<T> action)
        {
            T returnVal = default(T);
            Tryblock.Run(() =>
                {
                    returnVal = action.Invoke();
                }, LogManager.Logger, ex =>
                {
                    LogManager.Logger.Error("ExecuteActionWithoutException error, Execute action error about Warranty repository.");
                    LogManager.Logger.Debug(string.Format("ExecuteActionWithoutException error: {0} and with InnerException {1}", ex.Message, ex.InnerException));
                });
            return returnVal;
        }

        public string ClientLanguage
        {
            get
            {
                return Proxy.ClientLanguage;
            }

            set
            {
                Proxy.ClientLanguage = value;
            }
        }

        internal bool IsUserRegistered(string serviceTag)
        {
            // Environment.UserName sends the account name running this process along with the tag.
            var task = ExecuteActionWithoutException(() =>
            {
                return Proxy.IsUserRegistered(serviceTag,
                    Environment.UserName);
            });

            // A null task means starting the call failed. Reading Result inside a second wrapper
            // also turns a failed result into false.
            return task != null && ExecuteActionWithoutException(() => task.Result);
        }

        internal IEnumerable<WarrantyInfo> GetWarranties(string serviceTag)
        {
            var task = ExecuteActionWithoutException(() =>
            {
                return Proxy.GetWarranties(serviceTag);
            });

            // Null signals a failed lookup, which is distinct from an empty sequence returned by
            // the plugin.
            return task != null ? ExecuteActionWithoutException(() => task.Result) : null;
        }

        internal RegistrationInfo GetRegistrationInfo(string serviceTag)
        {
            var task = ExecuteActionWithoutException(() =>
            {
                return Proxy.GetRegistrationInfo(serviceTag,
                    Environment.UserName);
            });

            return task != null ? ExecuteActionWithoutException(() => task.Result) : null;
        }

        internal bool IsKickStartApplicationInstalled()
        {
            // Not wrapped, so plugin failures reach the caller.
            return Proxy.IsKickStartApplicationInstalled();
        }

        #region Ping

        /// <summary>
        /// Connect the ALBEDEX plugin to check the service about warranty
        /// </summary>
        /// <returns></returns>
        public bool Ping()
        {
            bool success = true;
            try
            {
                // Reading the property is enough to contact the plugin; the value itself is
                // unused.
                var language = Proxy.ClientLanguage;
            }
            catch (EndpointNotFoundException ex)
            {
                success = false;
                LogManager.Logger.Error("Ping the Warranty plugin failed. " + ex.Message);
            }
            catch (AlbedexUnavailableException ex)
            {
                success = false;
                LogManager.Logger.Error("Ping the Warranty plugin failed. " + ex.Message);
            }

            return success;
        }
        #endregion
    }
}
