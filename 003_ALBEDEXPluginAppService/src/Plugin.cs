/*
 * Hosts the app service plugin: built with the framework's agent, it records itself as the static
 * instance, reports its identity from the constants, and on start stands up a service host
 * exposing AppServicePluginApi under the IAppServicePluginApi contract. Success or failure is only
 * logged and written to the console; nothing is thrown and no host reference is kept.
 */
namespace ALBEDEX.Plugin.AppService
{
    using Constants;
    using ALBEDEX.Plugin.AppService.Interface;
    using Torritix.Client.Framework.Agent;
    using Torritix.Client.Framework.Common;
    using Torritix.Client.Framework.Plugin;
    using System;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Application Service Plugin Class
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Long list of initial dependencies"), PluginInfo(Name = Constants.Constants.PluginName, Version = Constants.Constants.PluginVersion, Id = Constants.Constants.PluginId, Description = Constants.Constants.PluginDescription)]
    [SuppressMessage("Microsoft.Design", "CA1001", Justification = "No applicable Dispose method"), SuppressMessage("Microsoft.Design", "CA1053:StaticHolderTypesShouldNotHaveConstructors", Justification = "No singleton pattern exposed to DCF")]
    internal class Plugin : LANLARELBasePlugin
    {
        /// <summary>
        /// Gets the Instance
        /// </summary>
        internal static Plugin Instance { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Plugin" /> class.
        /// </summary>
        /// <param name="agent">The agent.</param>
        public Plugin(IAgent agent)
            : base(agent)
        {
            // Overwritten by each construction, so Instance holds the most recently built plugin
            // and is null until the framework builds one.
            Plugin.Instance = this;
        }

        public override string Description
        {
            get
            {
                // Same text as Constants.PluginDescription, which the PluginInfo attribute uses;
                // change both together or they will disagree.
                return "Provides services for application";
            }
        }

        public override string Id
        {
            get
            {
                return Constants.Constants.PluginId;
            }
        }

        public override string Name
        {
            get
            {
                // Matches Constants.PluginName, used by the attribute and the start messages; keep
                // them in step.
                return "AppService";
            }
        }

        public override string FullVersion
        {
            get
            {
                return Constants.Constants.AssemblyFileVersion;
            }
        }

        /// <summary>
        /// Runs when the plugin is asked to start
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Long list of initial dependencies")]
        protected override void OnStarting()
        {
            // A null result is treated as failure; otherwise the returned host is discarded, and
            // OnStarting returns normally either way.
            if (StandupServiceHost(typeof(AppServicePluginApi), typeof(IAppServicePluginApi), null) == null)
            {
                Log.Info("AppService- net.pip Channel failed.");
                Log.Info("Failed to start plugin {0}", Constants.Constants.PluginName);
                Console.WriteLine("Failed to start plugin {0}", Constants.Constants.PluginName);
            }
            else
            {
                Log.Info("AppService- net.pip Channel is opened.");
                Log.Info("started plugin {0}", Constants.Constants.PluginName);
                Console.WriteLine("started plugin {0}", Constants.Constants.PluginName);
            }
        }

        /// <summary>
        /// Should telemetry be disabled
        /// </summary>
        protected override bool IsTelemetryDisabled
        {
            get { return true; }
        }
    }
}
