using System;
using Torritix.Client.Framework.Agent;
using Torritix.Client.Framework.Plugin;
using Torritix.Client.Framework.Common;
using Torritix.Tribbles.Plugins.Warranty.Capabilities;

namespace Torritix.Tribbles.Plugins.Warranty
{
    /// <summary>
    /// warranty plugin.
    /// </summary>
    [PluginInfo(Id = "{7A00FE18-70D1-4C8B-AE1D-E68B6DEE3EE8}", Name = "Warranty", Version = "2.0.2", Description = "Provides the registration and warranty information of current machine.")]
    [PluginRequires(Id = "{44cadb51-6149-49b2-a02d-c4efcaa3e89b}", Version = "2.0.1")]
    internal class Plugin : LANLARELBasePlugin
    {
        /// <summary>
        /// Gets plugin instance.
        /// </summary>
        internal static Plugin Instance { get; private set; }
    
        /// <summary>
        /// Initializes a new instance of the <see cref="Plugin"/> class.
        /// </summary>
        /// <param name="agent">agent</param>
        public Plugin(IAgent agent) : base(agent)
        {
            Instance = this;
            PluginContext.Logger = Instance.Log;
        }
    
        /// <summary>
        /// Gets Description.
        /// </summary>
        public override string Description
        {
            get { return "Provides the registration and warranty information of current machine."; }
        }

        /// <summary>
        /// Gets Id.
        /// </summary>
        public override string Id
        {
            get { return "{7A00FE18-70D1-4C8B-AE1D-E68B6DEE3EE8}"; }
        }

        /// <summary>
        /// Gets Name.
        /// </summary>
        public override string Name
        {
            get { return "Warranty"; }
        }
    
        /// <summary>
        /// Gets FullVersion.
        /// </summary>
        public override string FullVersion
        {
            get { return "2.0.2.0"; }
        }

        /// <summary>
        /// This method is overridden to start any capability provider needed at the plugin level.
        /// </summary>
        protected override void OnStarting()
        {
            var serviceHost = StandupServiceHost(
                typeof(WarrantyCapabilityApi),
                typeof(IWarrantyCapabilityApi),
                null);

            if (serviceHost != null)
            {
                Log.Info("Warranty- net.pip Channel is opened.");
                Log.Info("started plugin {0}", Name);
                Console.WriteLine("started plugin {0}", Name);
            }
            else
            {
                Log.Info("Warranty- net.pip Channel failed.");
                Log.Info("Failed to start plugin {0}", Name);
                Console.WriteLine("Failed to start plugin {0}", Name);
            }
        }

        /// <summary>
        /// Gets a value indicating whether telemetry is disabled.
        /// </summary>
        protected override bool IsTelemetryDisabled
        {
            get { return Tribbles.Plugins.Warranty.Properties.Settings.Default.DisableTelemetry; }
        }
    }
}
