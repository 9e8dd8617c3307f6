/*
 * Windows service host built on the agent framework. Its constructor passes product and service
 * names, accepted certificate hashes and plugin file patterns to AgentService. It logs power
 * events and session endings, keeping the last seen AC line status under syncObj so that
 * concurrent callbacks report each change once. OnStart hands the base start to a task so that the
 * call returns to the service control manager at once.
 */
using Torritix.Client.Framework.Agent;
using Torritix.Tribbles.Common.Logging;
using Microsoft.Win32;
using System.ServiceProcess;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace MDLC.WinService
{
    internal class MDLCService : AgentService
    {
        /// <summary>
        /// A fraction, where 0.10 means 10%, compared against BatteryLifePercent, which also runs
        /// from 0 to 1.
        /// </summary>
        readonly float lowBattery = 0.10f;
        object syncObj = new object();
        /// <summary>
        /// Starts as Unknown, so the first PowerStatusChange that reports Online or Offline is
        /// logged.
        /// </summary>
        PowerLineStatus powerLineStatus = PowerLineStatus.Unknown;
        private static ILog Logger => ServiceContext.Logger;

        /// <summary>
        /// The ValidCertificateHashes arrays and the PluginWildcards patterns are handed unchanged
        /// to the base agent, which decides how to use them.
        /// </summary>
        public MDLCService()
            : base(new AgentConfig()
            {
                ProductName = Properties.Resources.strProductName,
                ProductVersion = ServiceContext.ProductVersion,
                ServiceName = Properties.Resources.strAgentServiceName,
                LogPrefixName = Properties.Resources.strAgentServiceLogName,
                ValidCertificateHashes = new byte[][] {
                    new byte[] { 163, 203, 73, 102, 190, 51, 105,
                     234, 9, 15, 43, 172, 19, 240, 236, 45, 126, 229, 163, 119 },
                    new byte[] { 161, 204, 249, 121, 236, 0, 139,
                     108, 77, 95, 27, 95, 208, 62, 64, 14, 27, 52, 154, 110 },
                     new byte[] { 20, 65, 248, 14, 132, 145, 122,
                     192, 72, 159, 62, 91, 164, 252, 90, 27, 110, 108, 74, 189 },
                    new byte[] { 7, 235, 86, 177, 152, 195, 31,
                     183, 232, 8, 64, 29, 52, 28, 129, 231, 28, 163, 123, 35 },
                    new byte[] { 129, 120, 239, 121, 183, 178, 174,
                     235, 158, 16, 0, 26, 251, 60, 40, 34, 207, 217, 149, 105 },
                    new byte[] { 246, 205, 187, 32, 227, 113, 173,
                     94, 192, 223, 104, 67, 140, 91, 30, 253, 160, 180, 173, 176 }
                },
                PluginWildcards = new string[] { "Torritix.*.Agent.Plugin*.dll", "MDLCSvc.exe" }
            })
        {
            // SystemEvents is static and the handler is never removed, so the subscription lasts
            // as long as the process.
            SystemEvents.SessionEnding += new SessionEndingEventHandler(SystemEvents_SessionEnding);
        }

        protected override bool OnPowerEvent(PowerBroadcastStatus powerStatus)
        {
            // Serializes with SessionEnding and with overlapping power callbacks, so
            // powerLineStatus is compared and updated as one step.
            lock (syncObj)
            {
                Logger.Debug("PowerState has changed : {0}", powerStatus);
                switch (powerStatus)
                {
                    case PowerBroadcastStatus.PowerStatusChange:
                        // The current status is read fresh each time; for example, a stored Online
                        // with a current Offline updates the field and logs "Battery", and any
                        // non-Online value logs "Battery" too.
                        if (powerLineStatus != SystemInformation.PowerStatus.PowerLineStatus)
                        {
                            powerLineStatus = SystemInformation.PowerStatus.PowerLineStatus;
                            Logger.Info("PowerState has changed : {0}", powerLineStatus == PowerLineStatus.Online ? "A/C" : "Battery");
                        }

                        // Example: unplugged at 8% gives 0.08 < 0.10 and logs the threshold as a
                        // percentage in the current culture; this repeats on every status change
                        // while the battery stays below it.
                        if (powerLineStatus != PowerLineStatus.Online && SystemInformation.PowerStatus.BatteryLifePercent < lowBattery)
                        {
                            Logger.Info("Battery below {0}", lowBattery.ToString("P"));
                        }
                        break;
                    case PowerBroadcastStatus.Suspend:
                    case PowerBroadcastStatus.ResumeSuspend:
                        {
                            Logger.Info(powerStatus.ToString());
                        }
                        break;
                    default:
                        break;
                }
                // The base result is returned for every case, so the logging never changes the
                // answer given to Windows.
                return base.OnPowerEvent(powerStatus);
            }
        }

        protected override void OnStart(string[] args)
        {
            // OnStart is blocking, so we'll start in a task and return immediately
            Task.Factory.StartNew(() =>
            {
                Logger.Debug(Properties.Resources.StartService);
                base.OnStart(args);
            }).ContinueWith(task =>
            {
                // The start failed inside the task: it is logged and the service stops rather than run without its work.
                Logger.Error(task.Exception.InnerException);
                Stop();
            }, TaskContinuationOptions.OnlyOnFaulted);
        }

        protected override void OnStop()
        {
            base.OnStop();
        }
        protected override void OnShutdown()
        {
            Logger.Info("Windows is shutting down.");
            // Shutdown goes through OnStop, so base.OnStop runs before base.OnShutdown.
            OnStop();
            base.OnShutdown();
        }
        void SystemEvents_SessionEnding(object sender, SessionEndingEventArgs e)
        {
            lock (syncObj)
            {
                Logger.Debug("SystemEvents SessionEnding, Reason : {0}", e.Reason);
                // Only a system shutdown gets an info message; every other reason is logged at
                // debug level only.
                if (e.Reason == SessionEndReasons.SystemShutdown)
                {
                    Logger.Info("Windows is shutting down - service will be stopped");
                }
            }
        }
    }
}
