/*
 * Wraps an AlbedexSystemInfoService proxy to read the system summary, line of business, OS and
 * BIOS data. Each getter runs its proxy call through ExecuteActionWithoutException, so a failure
 * is logged and returns null or a default value instead of throwing. Ping calls the proxy directly
 * and reports reachability as a bool. One proxy is created on first use and reused for the
 * lifetime of the utility instance.
 */
using Torritix.Client.Framework;
using Torritix.Tribbles.Plugins.SystemInfo;
using ALBEDEX.Plugin.Interface;
using LearningCenterApp.Utils.Log;
using System;
using System.ServiceModel;

namespace Torritix.Client.LearningCenter.UI.Repositories
{
    public class AlbedexSystemInfoUtility
    {
        private AlbedexSystemInfoService service;
        /// <summary>
        /// returnVal is assigned only when action returns, so if it throws the caller gets
        /// default(T), which is null for the reference types used here; the error callback logs the
        /// message and the inner exception.
        /// </summary>
        private static T ExecuteActionWithoutException<T>(Func<T> action)
        {
            T returnVal = default(T);
            Tryblock.Run(() => returnVal = action(), LogManager.Logger,
                            ex => LogManager.Logger.Error(string.Format("ExecuteActionWithoutException error: {0} and with InnerException {1}", ex.Message, ex.InnerException)));
            return returnVal;
        }

        /// <summary>
        /// Created lazily with a fixed client name and kept for later calls on this instance.
        /// </summary>
        private AlbedexSystemInfoService Proxy
        {
            get
            {
                if (service == null)
                {
                    service = new AlbedexSystemInfoService("Torritix Help & Support");
                }

                return service;
            }
        }

        internal string GetServiceTag()
        {
            // GetServiceTag and GetExpressServiceCode each fetch the summary separately; a null
            // summary and a failed call both yield null.
            return ExecuteActionWithoutException(() =>
                {
                    var summaryInfo = Proxy.GetSummary();
                    if (summaryInfo == null)
                    {
                        return null;
                    }
                    return summaryInfo.ServiceTag;
                });
        }

        internal string GetExpressServiceCode()
        {
            return ExecuteActionWithoutException(() =>
            {
                var summaryInfo = Proxy.GetSummary();
                if (summaryInfo == null)
                {
                    return null;
                }
                return summaryInfo.ExpressServiceTag;
            });
        }

        internal string GetLOB()
        {
            return ExecuteActionWithoutException(() =>{ return Proxy.GetLob();});
        }

        internal SummaryInfo GetSystemInformation()
        {
            return ExecuteActionWithoutException(() =>{ return Proxy.GetSummary();});
        }

        internal OSInfo GetOSInformation()
        {
            return ExecuteActionWithoutException(() => { return Proxy.GetOSInfo(); });
        }

        internal BiosInfo GetBiosInformation()
        {
            return ExecuteActionWithoutException(() => { return Proxy.GetBiosInfo(); });
        }

        /// <summary>
        /// Unlike the getters, this method turns only endpoint-not-found and unavailable exceptions
        /// into false; any other exception from GetSummary propagates to the caller.
        /// </summary>
        public bool Ping()
        {
            bool isSuccessful = true;
            try
            {
                Proxy.GetSummary();
            }
            catch (EndpointNotFoundException ex)
            {
                isSuccessful = false;
                LogManager.Logger.Error("Ping the SystemInfo plugin failed. " + ex.Message);
            }
            catch (AlbedexUnavailableException ex)
            {
                isSuccessful = false;
                LogManager.Logger.Error("Ping the SystemInfo plugin failed. " + ex.Message);
            }
            return isSuccessful;
        }        
    }
}
