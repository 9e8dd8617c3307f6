using System.Threading;

using Torritix.Client.Framework.Agent;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Plugin;

using Torritix.Tribbles.Plugins.SystemInfo.Repository;
using Torritix.Tribbles.Plugins.SystemInfo.Properties;

namespace Torritix.Tribbles.Plugins.SystemInfo
{
    /// <summary>
    /// The main plugin for System Information
    /// </summary>
    [PluginInfoAttribute(Name = SystemInfoConstants.PluginName, Version = SharedAssemblyInfo.PluginVersion, Id = SystemInfoConstants.PluginId, Description = SystemInfoConstants.PluginDescription)]
    internal class Plugin : LANLARELBasePlugin
    {
        /// <summary>
        /// Gets the plugin instance
        /// </summary>
        internal static Plugin Instance { get; private set; }

        /// <summary>
        /// refresh cache timer
        /// </summary>
        private static Timer refreshCacheTimer;

        /// <summary>
        /// Initializes a new instance of the <see cref="Plugin" /> class.
        /// </summary>
        /// <param name="agent">The agent interface</param>
        public Plugin(IAgent agent)
            : base(agent)
        {
            Instance = this;
        }

        #region Public properties

        /// <summary>
        /// Gets the system information description
        /// </summary>
        public override string Description
        {
            get { return SystemInfoConstants.PluginDescription; }
        }

        /// <summary>
        /// Gets the system information id
        /// </summary>
        public override string Id
        {
            get { return SystemInfoConstants.PluginId; }
        }

        /// <summary>
        /// Gets the system information name
        /// </summary>
        public override string Name
        {
            get { return SystemInfoConstants.PluginName; }
        }

        /// <summary>
        /// Gets the system information version
        /// </summary>
        public override string FullVersion
        {
            get { return SharedAssemblyInfo.AssemblyFileVersion; }
        }
        #endregion

        #region Override methods

        /// <summary>
        /// The starting up callback
        /// </summary>
        protected override void OnStarting()
        {
            StandupServiceHost(typeof(SystemInfoCapabilitiesApi), typeof(ISystemInfoCapabilitiesApi), null);
            refreshCacheTimer = new Timer(e =>
            {
                CacheManager.RefreshCacheIfExpired();
            }, null, 0, 3600000);
        }

        /// <summary>
        /// Deactivate the plugin
        /// </summary>
        protected override void OnStoping()
        {
            if (refreshCacheTimer != null)
            {
                refreshCacheTimer.Dispose();
            }
        }

	    protected override bool IsTelemetryDisabled
	    {
			get { return Settings.Default.DisableTelemetry;  }
	    }

        #endregion
    }
}
