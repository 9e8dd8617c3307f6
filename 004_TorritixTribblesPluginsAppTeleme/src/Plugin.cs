using System;
using BaseObj = Torritix.Tribbles.Plugins.AppTelemetry;
using Capabilities = Torritix.Tribbles.Plugins.AppTelemetry.Capabilities;
using IAppTelemetryAPI = Torritix.Tribbles.Plugins.AppTelemetry.Capabilities.IAppTelemetryApi;
using Properties = Torritix.Tribbles.Plugins.AppTelemetry.Properties;
using Repo = Torritix.Tribbles.Plugins.AppTelemetry.Repository;

using Torritix.Client.Framework.Agent;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Plugin;


namespace Torritix.Tribbles.Plugins.AppTelemetry
{
    /// <summary>
    /// The main AppTelemetry plugin class which exposes all napi capabilities
    /// provided by the AppTelemetry system.
    /// </summary>
    /// <seealso cref="LANLARELBasePlugin"/>
    [PluginInfo(Name = "AppTelemetry",
                Version = SharedAssemblyInfo.PluginVersion,
                Id = Constants.AppTelemetryConstants.PluginId,
                Description = "Provides the capabilities to log application events to the DAWS server")]
    [PluginRequires(Id = "{44cadb51-6149-49b2-a02d-c4efcaa3e89b}", Version = Constants.AppTelemetryConstants.SystemInfoPluginVersion)]
    class Plugin : LANLARELBasePlugin
    {
        internal static Plugin Instance { get; private set; }

        internal bool TelemetryOn { get { return !IsTelemetryDisabled; } }

        IAgent agent;

        /// <summary>
        /// Standard constructor for the AppTelemetry plugin. This sets the agent property.
        /// </summary>
        /// <param name="agent">This is used to set the agent property. The property is used for
        /// other functions within the plugin.</param>
        public Plugin(IAgent agent)
            : base(agent)
        {
            this.agent = agent;
            Instance = this;
        }

        /// <summary>
        /// Collection of descriptive text about the plugin.
        /// </summary>
        public override string Description
        {
            get { return "Provides the capabilities to log application events to the DAWS server"; }
        }

        /// <summary>
        /// A unique identifier of the plugin
        /// </summary>
        public override string Id
        {
            get { return Constants.AppTelemetryConstants.PluginId; }
        }

        /// <summary>
        /// Name/Title of the plugin.
        /// </summary>
        public override string Name
        {
            get { return "AppTelemetry"; }
        }

        /// <summary>
        /// The full version of the plugin including build numbers.
        /// </summary>
        public override string FullVersion
        {
            get { return SharedAssemblyInfo.AssemblyFileVersion; }
        }

        /// <summary>
        /// On startup of this plugin from the agent engine, this override
        /// performs additional code to stand up a service bus for this plugin.
        /// </summary>
        protected override void OnStarting()
        {
            Repo.AppTelemetryRepo.Init();
            base.StandupServiceHost(typeof(Capabilities.AppTelemetryApi), typeof(IAppTelemetryAPI), null);
            base.StandupServiceHost(typeof(Capabilities.LANLARELAppTelemetryApi), typeof(IAppTelemetryAPI),
                string.Format("{0}/Internal/{1}", agent.ServiceName, Name));
        }

        /// <summary>
        /// On shutdown of this plugin from the agent engine, this override
        /// performs additional code to shutdown and cleanup the service bus for
        /// this plugin.
        /// </summary>
        protected override void OnStoping()
        {
            Repo.AppTelemetryRepo.Exit();
        }

        /// <summary>
        /// Specifies if this plugin should disable the sending of telemetry information.
        /// </summary>
        protected override bool IsTelemetryDisabled { get { return Properties::Settings.Default.DisableTelemetry; } }
    }
}
