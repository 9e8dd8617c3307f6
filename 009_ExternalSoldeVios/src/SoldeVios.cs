/*
 * Wraps the service client for callers: Initialize stores the key, opens the named-pipe channel
 * through TorritixUpdateWcfClient, and asks the service to accept the key. Each query method first
 * re-runs Initialize with the stored key whenever no client is held, then forwards to the client's
 * static methods, which use one channel shared by the whole process. Failures are logged and
 * returned as objects with an Unknown state and error text rather than thrown.
 */
using log4net;
using System;

namespace ExternalSoldeVios
{
    public class SoldeVios
    {
        private string _Key = "";

        public TorritixUpdateWcfClient wcfClient = null;

        private static readonly ILog Log = Logging.GetClientLogger();

        private static readonly TimeSpan OpenConnectionTimeout = TimeSpan.FromSeconds(4);

        public SoldeVios()
        {
        }


        public bool Initialize(string key)
        {
            try
            {
                // At most the first six characters are logged, so a three-character key is logged
                // whole; a null key throws here, and the method then returns false.
                SoldeVios.Log.InfoFormat("Calling Initialize with key: {0}...", key.Substring(0, Math.Min(6, key.Length)));

                // The key is stored before connecting, so later query methods can retry with it
                // even when this attempt fails.
                _Key = key;

                bool bWinSvcRunning = WindowsServiceIsRunning();

                if (!bWinSvcRunning)
                {
                    SoldeVios.Log.Info("Windows Service not running.");
                    return false;
                }

                // The constructor retries the connection and can block for many seconds; it does
                // not throw when every attempt fails, and the Initialize call that follows then
                // reports false.
                wcfClient = new TorritixUpdateWcfClient();

                bool bInited = wcfClient.Initialize(key);

                if (!bInited)
                {
                    Log.ErrorFormat("Initialize failed.");
                    // Clearing the client makes the next query method try Initialize again.
                    wcfClient = null;
                    return false;
                }
            }
            catch(Exception ex)
            {
                Log.ErrorFormat("Exception trying to initialize: {0}", ex.Message);
                return false;
            }
            return true;
        }

        public bool CloseWcfConnection()
        {
            try
            {
                // Returns true when nothing is open to close; a Close that fails or times out is
                // reported as false.
                if (TorritixUpdateWcfClient.ConnectionIsOpen())
                    TorritixUpdateWcfClient.CloseConnection();
            }
            catch (Exception exception)
            {
                SoldeVios.Log.Error("Error closing WCF connection : " + exception.ToString());
                return false;
            }
            return true;
        }

        public AutoCheckStatus IsAutoCheckEnabled()
        {
            AutoCheckStatus acs = new AutoCheckStatus();

            try
            {
                // The stored key is reused only while no client is held; once a client exists, its
                // channel is used as it is.
                if (wcfClient == null && !Initialize(_Key))
                {
                    acs.Status = Status.Unknown;
                    acs.Exception = "Could not initialize connection with given key";
                    return acs;
                }

                return TorritixUpdateWcfClient.IsAutoCheckEnabled();
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("Exception trying to call IsAutoCheckEnabled: {0}", ex.Message);
                acs.Status = Status.Unknown;
                acs.Exception = ex.ToString();
            }

            return acs;
        }

        public AutoCheckStatus EnableAutoCheck()
        {
            AutoCheckStatus acs = new AutoCheckStatus();

            try
            {
                if (wcfClient == null && !Initialize(_Key))
                {
                    acs.Status = Status.Unknown;
                    acs.Exception = "Could not initialize connection with given key";
                    return acs;
                }

                return TorritixUpdateWcfClient.EnableAutoCheck();
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("Exception trying to EnableAutoCheck: {0}", ex.Message);
                acs.Status = Status.Unknown;
                acs.Exception = ex.ToString();
            }

            return acs;
        }

        public ApplicationStatus RequestApplicationStatus()
        {
            ApplicationStatus appStatus = new ApplicationStatus();

            try
            {
                if (wcfClient == null && !Initialize(_Key))
                {
                    appStatus.AppState = AppState.Unknown;
                    appStatus.Exception = "Could not initialize connection with given key";
                    return appStatus;
                }

                // If this call throws, the catch fills in the object created above, so a non-null
                // status is still returned.
                appStatus = TorritixUpdateWcfClient.RequestApplicationStatus();
            }

            catch (Exception ex)
            {
                Log.ErrorFormat("Error trying to RequestUpdatesStatus : {0}", ex.Message);
                appStatus.AppState = AppState.Unknown;
                appStatus.Exception = ex.ToString();
            }

            return appStatus;
        }

        static bool WindowsServiceIsRunning()
        {
            return true;
        }
    }
}
