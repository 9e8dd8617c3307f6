/*
 * Hosts the content-update plugin inside the agent's plugin framework. The constructor publishes
 * the instance, hands its logger to PluginContext for the shared helpers, and takes the
 * UpdateScheduler singleton. OnStarting validates the configured paths, opens the capability
 * service host, works out how many seconds have passed since the stored last check time, and
 * starts the scheduler on a background task. OnStoping stops the scheduler and disposes it.
 */
using System;
using Torritix.Client.Framework.Agent;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Plugin;
using Torritix.Tribbles.Plugins.ContentUpdate.Capabilities;
using System.Threading.Tasks;
using Torritix.Tribbles.ContentUpdate.Common;

namespace Torritix.Tribbles.Plugins.ContentUpdate
{
    /// <summary>
    /// The same name, id and description are returned by the property overrides below, and
    /// FullVersion extends this version with a fourth part, so a change here needs matching edits
    /// there.
    /// </summary>
    [PluginInfo(
        Name = "ContentUpdate",
        Version = "2.0.2",
        Id = "{D040D062-A338-45F5-BF97-3B116B23DB92}",
        Description = "This is a content update plugin.")]
    [PluginRequires(
        Id = "{44cadb51-6149-49b2-a02d-c4efcaa3e89b}",
        Version = "2.0.1")]
    class Plugin : LANLARELBasePlugin
    {
        /// <summary>
        /// Holds the UpdateScheduler singleton; OnStoping disposes it only when the cast back to
        /// UpdateScheduler succeeds.
        /// </summary>
        private ITaskScheduler taskScheduler;
        internal static Plugin Instance { get; private set; }

        public Plugin(IAgent agent)
            : base(agent)
        {
            // Instance must be set before the next line reads Instance.Log. The shared helpers and
            // CheckUpdateProcess log through PluginContext.Logger, so they rely on this
            // constructor having run.
            Instance = this;
            PluginContext.Logger = Instance.Log;

            taskScheduler = UpdateScheduler.Instance;
        }

        /// <summary>
        /// Defines the plugin's description.
        /// </summary>
        public override string Description
        {
            get { return "This is a content update plugin."; }
        }

        /// <summary>
        /// Plugin id
        /// </summary>
        public override string Id
        {
            get { return "{D040D062-A338-45F5-BF97-3B116B23DB92}"; }
        }

        /// <summary>
        /// Plugin name
        /// </summary>
        public override string Name
        {
            get { return "ContentUpdate"; }
        }

        /// <summary>
        /// Plugin version
        /// </summary>
        public override string FullVersion
        {
            get { return "2.0.2.0"; }
        }

        /// <summary>
        /// Override the OnStarting method in LANLARELBasePlugin Class.
        /// </summary>
        protected override void OnStarting()
        {
            try
            {
                // The check returns false when the repository URI or root path contains a
                // parent-directory segment. In that case the plugin neither hosts the service nor
                // starts the scheduler.
                if (!PluginUtils.SettingManipulationCheck())
                {
                    Log.Warning("Failed to start ContentUpdate Plugin due to the detection of the setting manipulation.");
                    return;
                }

                // A null host means the channel could not be opened. Both branches only log, so
                // the interval setup and scheduler start below still run.
                if (StandupServiceHost(typeof(ContentUpdateCapabilityApi), typeof(IContentUpdateCapabilitiesApi)) != null)
                {
                    //opened channel then report this message
                    Log.Info("ContentUpdate- net.pip Channel is opened.");
                    Log.Info("started plugin {0}", "ContentUpdate");
                    Console.WriteLine("started plugin {0}", "ContentUpdate");
                }
                else
                {
                    Log.Info("ContentUpdate- net.pip Channel failed.");
                    Log.Info("Failed to start plugin {0}", "ContentUpdate");
                    Console.WriteLine("Failed to start plugin {0}", "ContentUpdate");
                }
                Log.Info("The configured interval is {0} seconds.", Properties.Settings.Default.UpdateCheckInterval);
                Log.Info("OS:{0}, Language:{1}", PluginContext.OS, PluginContext.Language);

                // Zero means no usable stored check time. Storing now makes the elapsed time below
                // come out as 0; a stored time ten minutes old gives 6,000,000,000 ticks /
                // 10,000,000 = 600 seconds.
                if (PluginUtils.ServiceCheckTimeTicks == 0)
                {
                    PluginUtils.ServiceCheckTimeTicks = DateTime.Now.Ticks;
                }
                taskScheduler.ElapsedTimeSeconds = PluginUtils.CalculateElapsedTime(PluginUtils.ServiceCheckTimeTicks, DateTime.Now.Ticks);

                // Start runs on a thread-pool task, so OnStarting returns without waiting, and
                // exceptions thrown inside Start stay in the task rather than reaching the catch
                // below.
                Task.Factory.StartNew(taskScheduler.Start);
            }
            catch (Exception exp)
            {
                Log.Error(exp);
            }
        }

        /// <summary>
        /// Override the onStopping method in LANLARELBasePlugin Class
        /// </summary>
        protected override void OnStoping()
        {
            try
            {
                // Stop is called before Dispose. Scheduler implementations other than
                // UpdateScheduler are only stopped.
                taskScheduler.Stop();
                var scheduler = taskScheduler as UpdateScheduler;
                if (scheduler != null)
                {
                    scheduler.Dispose();
                }
            }
            catch (Exception exp)
            {
                Log.Error(exp);
            }
        }

        protected override bool IsTelemetryDisabled
        {
            get { return false; }
        }
    }
}
