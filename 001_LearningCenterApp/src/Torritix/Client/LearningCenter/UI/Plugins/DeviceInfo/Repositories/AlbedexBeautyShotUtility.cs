/*
 * Fetches the current machine's beauty shot through a lazily created BeautyShotService proxy and
 * checks whether the plugin can be reached. GetBeautyShot runs its call through Tryblock.Run and
 * falls back to an empty string. Ping calls the same method and reports false only for endpoint or
 * unavailability failures.
 */
using Torritix.Client.Framework;
using LearningCenterApp.Utils.Log;
using ALBEDEX.Plugin.Interface;
using System.ServiceModel;

namespace Torritix.Client.LearningCenter.UI.Plugins.DeviceInfo.Repositories
{
    public class AlbedexBeautyShotUtility
    {
        private const string helpServiceName = "Torritix Help & Support";

        private BeautyShotService service;
        private BeautyShotService Proxy
        {
            get
            {
                if (service == null)
                {
                    service = new BeautyShotService(helpServiceName);
                }
                return service;
            }
        }

        public string GetBeautyShot()
        {
            // Stays empty unless the proxy call completes, so a failure handled by the error
            // callback yields an empty string.
            string beauty = string.Empty;
            Tryblock.Run(() =>
            {
                beauty = Proxy.GetBeautyShotOfCurrentMachine();
            }, LogManager.Logger, (ex) =>
            {
                LogManager.Logger.Error("GetBeautyShot error: " + ex.Message);
            });
            return beauty;
        }

        /// <summary>
        /// Connect the ALBEDEX plugin to check the service about beauty shot
        /// </summary>
        /// <returns></returns>
        public bool Ping()
        {
            bool success = true;
            try
            {
                // The result is discarded; only whether the call throws matters. Unlike the app
                // service check there is no authentication case, so other exception types
                // propagate.
                Proxy.GetBeautyShotOfCurrentMachine();
            }
            catch (EndpointNotFoundException ex)
            {
                success = false;
                LogManager.Logger.Error("Ping the BeautyShot plugin failed. " + ex.Message);
            }
            catch (AlbedexUnavailableException ex)
            {
                success = false;
                LogManager.Logger.Error("Ping the BeautyShot plugin failed. " + ex.Message);
            }
            return success;
        }
    }
}
