using Torritix.Client.Framework;
using Torritix.Client.Framework.Agent;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Plugin;
using Torritix.Tribbles.Common;
using Torritix.Tribbles.Plugins.AppTelemetry.Contracts;
using System;
using System.Threading.Tasks;

namespace Torritix.Tribbles.Plugins.Apollo.Plugins
{
    /// <summary>
    /// Represents an Apollo plugin which provides capabilities to update config from LANLAREL cloud.
    /// </summary>
    /// <seealso cref="Torritix.Client.Framework.Plugin.LANLARELBasePlugin" />
    [PluginInfo(Name = "Apollo",
       Version = SharedAssemblyInfo.PluginVersion,
       Id = Constants.ApolloConstants.PluginId,
       Description = "Provides the capabilities to update config from Azure server")]
    [PluginRequires(Id = "{4b930521-171b-4491-906f-03318eb4d71b}", Version = "2.0.2")]
    class Plugin : LANLARELBasePlugin
    {
        #region [ Private Variables ]
        private IAgent agent;
        #endregion [ Private Variables ]
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="Plugin" /> class.
        /// </summary>
        /// <param name="agent">The agent instance.</param>
        public Plugin(IAgent agent) : base(agent)  //Do not remove this constructor
        {
            this.agent = agent;
            Instance = this;
        }
        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        public override string Description
        {
            get
            {
                return "Provides the capabilities to update config from Azure server";
            }
        }

        /// <summary>
        /// Gets the unique id for the plugin.
        /// This is not security sensitive.
        /// </summary>
        /// <value>
        /// ID
        /// </value>
        public override string Id
        {
            get
            {
                return Constants.ApolloConstants.PluginId;
            }
        }

        /// <summary>
        /// Gets the name of the plugin.
        /// </summary>
        /// <value>
        /// The name of the plugin.
        /// </value>
        public override string Name
        {
            get
            {
                return "Apollo";
            }
        }

        /// <summary>
        /// Full version to return from this plugin. We have used VCC versioning hence, {Version}.{build number}.
        /// </summary>
        /// <value>
        /// The full version.
        /// </value>
        public override string FullVersion
        {
            get
            {
                return SharedAssemblyInfo.AssemblyFileVersion;
            }
        }
        #endregion Public Properties

        #region [ Internal Properties ]
        /// <summary>
        /// Apollo Plugin instance.
        /// </summary>
        internal static Plugin Instance { get; private set; }
        /// <summary>
        /// This function logs an event to the Telemetry Service.
        /// </summary>
        /// <param name="loggerEventObj">LoggerEventObj instance which extends IEventObj and defines the event to be logged</param>
        /// <returns>Response object defining the operation status</returns>
        internal Response LogEvent(LoggerEventObj loggerEventObj)
        {
            if(IsTelemetryDisabled)
            {
                return new Response { IsLoggingSuccessful = false, ErrorDetails = "Telemetry is disabled." };
            }
            return AppTelemetry.Repository.AppTelemetryRepo.LogEvent(loggerEventObj);
        }

        #endregion [ Internal Properties ]

        #region Protected Methods

        /// <summary>
        /// Gets invoked when plugin is starting up.
        /// </summary>
        protected override void OnStarting()
        {
            Task.Factory.StartNew(() =>
            {
                ConfigurationUpdater updater = new ConfigurationUpdater(Log, agent.ServiceName, agent.ProductVersion, PluginRegPath);

                Tryblock.Run(() =>
                {
                    updater.PerformUpdate();
                });
            });           
        }
        /// <summary>
        /// Telemetry sent check
        /// </summary>
        protected override bool IsTelemetryDisabled
        {
            get
            {
                return Properties.Settings.Default.DisableTelemetry;
            }
        }
        #endregion Protected Methods
    }
}
