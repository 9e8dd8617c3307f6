/*
 * Holds one ContentUpdateService, built on first use with the shared service name, and forwards
 * Login and Logout to it. Ping reads UpdateStatus to test whether the plugin answers.
 */
using System;
using System.ServiceModel;
using ALBEDEX.Plugin.Interface;
using LearningCenterApp.Constants;
using LearningCenterApp.Utils.Log;

namespace LearningCenterApp.Repositories.ContentUpdate
{
    /// <summary>
    /// Tells the ContentUpdate plugin when the app starts and ends.
    /// </summary>
    public class AlbedexContentUpdateUtility
    {
        private ContentUpdateService service;

        private ContentUpdateService Proxy
        {
            get
            {
                if (service == null)
                {
                    service = new ContentUpdateService(BasicConstant.ServiceName);
                }
                return service;
            }
        }

        public void Login()
        {
            Proxy.Login();
        }

        public void Logout(bool updatingApplication)
        {
            // updatingApplication is passed through as it is.
            Proxy.Logout(updatingApplication);
        }

        /// <summary>
        /// Reads the plugin's update status: the plugin answers when it is up.
        /// </summary>
        public bool Ping()
        {
            bool isOK = true;
            try
            {
                // The value is discarded: reading the property is the probe. Endpoint-not-found
                // and unavailable errors give false; any other exception reaches the caller.
                var status = Proxy.UpdateStatus;
            }
            catch (EndpointNotFoundException e)
            {
                isOK = false;
                LogManager.Logger.Error(String.Format("Ping the ContentUpdate plugin failed. {0}", e.Message));
            }
            catch (AlbedexUnavailableException e)
            {
                isOK = false;
                LogManager.Logger.Error(String.Format("Ping the ContentUpdate plugin failed. {0}", e.Message));
            }
            return isOK;
        }
    }
}
