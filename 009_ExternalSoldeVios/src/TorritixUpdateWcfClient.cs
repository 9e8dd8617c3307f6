/*
 * Holds the process-wide duplex named-pipe channel to the update service in a static field and
 * passes calls through it. Creating an instance opens a new channel with retries and registers
 * that instance as the callback target, so the service's shutdown notice reaches
 * ServiceShuttingDown and then the static OnServiceShuttingDown delegate. The instance Initialize
 * sends the current process id along with the key, and the static query, close and state members
 * all act on whichever channel was created last.
 */
using log4net;
using System;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;

namespace ExternalSoldeVios
{
    public class TorritixUpdateWcfClient : ITorritixUpdateWcfSessionCallbacks
    {
        private static readonly ILog Log = Logging.GetClientLogger();
        private static readonly TimeSpan CloseConnectionTimeout = TimeSpan.FromSeconds(2);
        const int MaxConnectionAttempts = 20;
        const int MillisecondsBetweenConnectionAttempts = 2000;
        private static readonly TimeSpan OpenConnectionTimeout = TimeSpan.FromSeconds(4);

        public delegate void ServiceShuttingDownDelegate();

        /// <summary>
        /// Because this is static, a handler set here is called from the callback of any instance.
        /// </summary>
        public static ServiceShuttingDownDelegate OnServiceShuttingDown;
        /// <summary>
        /// Reports Closed before any channel exists; otherwise it reports the live state of the
        /// last channel created, whether opened or not.
        /// </summary>
        public static CommunicationState CommChannelState { get { return _commChannel == null ? CommunicationState.Closed : ((ICommunicationObject)_commChannel).State; } }

        static ITorritixUpdateWcfSession _commChannel;
        private static string _Key;

        public TorritixUpdateWcfClient()
        {
            // There are at most 20 attempts, each bounded by the 4-second open timeout and
            // followed by a 2-second pause, so the constructor can block for about two minutes; it
            // returns on the first Opened channel.
            for (int tryConnectCount = 0; tryConnectCount < MaxConnectionAttempts; tryConnectCount++)
            {
                OpenConnection();

                if (CommChannelState == CommunicationState.Opened)
                    return;

                Log.Debug("WCF Connection not established; trying again.");
                Thread.Sleep(MillisecondsBetweenConnectionAttempts);
            }
        }

        public bool Initialize(string key)
        {
            if (null == _commChannel)
                return false;
            try
            {
                _Key = key;

                // The service's reply decides the result; an exception, such as one from a channel
                // that never opened, is logged and gives false.
                if (_commChannel.Initialize(Process.GetCurrentProcess().Id, key))
                {
                    Log.Debug("WCF Client communication channel initialized.");
                    return true;
                }
                else
                {
                    Log.Debug("WCF Client communication channel NOT initialized.");
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("Error in attempt to call Initialize(): {0}", ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Returns at once: the service call runs on a background STA thread, its result is
        /// discarded, and the thread does not keep the process alive.
        /// </summary>
        public static void Initialize(int uiProcessId, string key)
        {
            SpawnNewBackgroundThread(InitializeThreadStart, new InitializeArgs(uiProcessId, key));
        }

        private static void InitializeThreadStart(object initilizeArgs)
        {
            // This runs on a thread of its own: a failure is logged here, as the instance Initialize does,
            // since an exception left unhandled would end the process.
            try
            {
                var args = (InitializeArgs)initilizeArgs;
                Log.DebugFormat("Asking service to initilize client with args: {0}; RunAsUser: {1} from service.", args.UiProcessId, args.Key.Substring(0, Math.Min(5, args.Key.Length)));
                // Uses whichever channel is in the static field when the thread runs; if there is
                // none, the exception is caught and logged below.
                _commChannel.Initialize(args.UiProcessId, args.Key);
            }
            catch (Exception ex)
            {
                Log.ErrorFormat("Error in attempt to call Initialize(): {0}", ex.StackTrace);
            }
        }

        /// <summary>
        /// There is no null or state check here, so a missing or faulted channel throws to the
        /// caller, which SoldeVios catches.
        /// </summary>
        public static AutoCheckStatus IsAutoCheckEnabled()
        {
            Log.Info("Asking service to check if auto-check for updates is enabled");
            return _commChannel.IsAutoCheckEnabled();
        }

        public static AutoCheckStatus EnableAutoCheck()
        {
            Log.Info("Asking service to enable auto-check");
            return _commChannel.EnableAutoCheck();
        }

        public static ApplicationStatus RequestApplicationStatus()
        {
            Log.Info("Asking service to provide application status");
            return _commChannel.RequestApplicationStatus();
        }

        /// <summary>
        /// The service calls this over the duplex channel as a one-way message, so nothing is
        /// returned to it.
        /// </summary>
        public void ServiceShuttingDown()
        {
            Log.Info("TorritixUpdateWcfClient.ServiceShuttingDown callback invoked.");

            if (null != OnServiceShuttingDown)
                OnServiceShuttingDown();
        }

        void OpenConnection()
        {
            DuplexChannelFactory<ITorritixUpdateWcfSession> factory = null;
            try
            {
                Log.Debug("Trying to open wcf connection...");

                var address = new EndpointAddress(String.Format("{0}{1}/{2}", Constants.WinSvcPipeBaseUri, Constants.WinSvcPipeName, Constants.WinSvcEndpointName));
                // The reliable session provides the session the contract requires and delivers
                // messages in order; infinite inactivity keeps idle sessions from being dropped,
                // and each call may take up to 30 seconds.
                var session = new ReliableSessionBindingElement {Ordered = true};
                var binding = new CustomBinding(session, new NamedPipeTransportBindingElement());

                session.InactivityTimeout = TimeSpan.MaxValue;
                binding.SendTimeout = TimeSpan.FromSeconds(30);

                // Passing this as the callback instance is what routes ServiceShuttingDown to this
                // object.
                factory = new DuplexChannelFactory<ITorritixUpdateWcfSession>(this, binding, address);
                // The channel is stored before Open, so one that fails to open stays in the static
                // field until the next attempt replaces it.
                _commChannel = factory.CreateChannel();
                ((ICommunicationObject)_commChannel).Open(OpenConnectionTimeout);
            }
            catch (Exception exception)
            {
                // The failed attempt's factory and channel are released before the next one.
                factory?.Abort();
                Log.ErrorFormat("The communication channel to the windows service could not be established.  {0}", exception.Message);
            }
        }

        /// <summary>
        /// Carries both values through the single object argument of a parameterized thread start.
        /// </summary>
        class InitializeArgs
        {
            public int UiProcessId { get; private set; }
            public string Key { get; private set; }

            public InitializeArgs(int uiProcessId, string key)
            {
                UiProcessId = uiProcessId;
                Key = key;
            }
        }

        static void SpawnNewBackgroundThread(ThreadStart start)
        {
            var thrd = new Thread(start) {IsBackground = true};
            thrd.SetApartmentState(ApartmentState.STA);
            thrd.Start();
        }

        static void SpawnNewBackgroundThread(ParameterizedThreadStart start, object obj)
        {
            var thrd = new Thread(start) { IsBackground = true };
            // The apartment state has to be set before Start, because it cannot be changed once
            // the thread runs.
            thrd.SetApartmentState(ApartmentState.STA);
            thrd.Start(obj);
        }
        public static void CloseConnection()
        {
            // Does nothing unless the channel is Opened; Close waits up to 2 seconds and can
            // throw, which the caller handles.
            if (_commChannel == null || ((ICommunicationObject)_commChannel).State != CommunicationState.Opened)
                return;

            Log.Info("Closing WCF connection.");
            ((ICommunicationObject)_commChannel).Close(CloseConnectionTimeout);
        }

        public static bool ConnectionIsOpen()
        {
            if (_commChannel == null)
                return false;

            return ((ICommunicationObject)_commChannel).State == CommunicationState.Opened;
        }
    }
}
