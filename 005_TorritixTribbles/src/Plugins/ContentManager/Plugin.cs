/*
 * Registers the content manager plugin with the client framework and keeps the created instance in
 * a static property. It also points PluginContext's logger at the plugin's own log. On start it
 * first copies machine details from the system info summary into PluginContext, then stands up a
 * service host for the content manager capability API. The outcome is written both to the log and
 * to the console. The line of business stored here is what CategoryConfigurationLoader uses to
 * filter articles.
 */
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Plugin;
using Torritix.Tribbles.Common.Logging;
using Torritix.Tribbles.ContentManager.Plugins;

using Torritix.Tribbles.Plugins.ContentManager.Capabilities;
using Torritix.Tribbles.Plugins.ContentManager.Properties;
using System;
using System.Linq;
using Torritix.Tribbles.Plugins.SystemInfo;

namespace Torritix.Tribbles.Plugins.ContentManager
{
    [PluginInfo(Name = "ContentManager", Version = "2.0.2", Id = "{C585752C-2A4D-488A-8F9E-7652743ACC3B}",
        Description = "This is a content manager for all kinds of articles, video, etc.")]
    [PluginRequires(Id = "{44cadb51-6149-49b2-a02d-c4efcaa3e89b}", Version = "2.0.1")]
    class Plugin : LANLARELBasePlugin
    {
        /// <summary>
        /// Gets the singleton instance of this plugin
        /// </summary>
        internal static Plugin Instance { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Plugin"/> class.
        /// </summary>
        /// <param name="agent">agent object</param>
        public Plugin(Torritix.Client.Framework.Agent.IAgent agent)
            : base(agent)
        {
            // Instance must be assigned before the next line reads Instance.Log.
            Instance = this;
            PluginContext.Logger = Instance.Log;
        }

        public override string Description
        {
            get { return "This is a content manager for all kinds of articles, video, etc."; }
        }

        public override string Id
        {
            get { return "{C585752C-2A4D-488A-8F9E-7652743ACC3B}"; }
        }

        public override string Name
        {
            get { return "ContentManager"; }
        }

        public override string FullVersion
        {
            get { return "2.0.2.0"; }
        }

        protected override void OnStarting()
        {
            // Runs before the service host is created, so PluginContext already holds the machine
            // details when the host comes up.
            SetBasicMachineInfo();
            // A non-null host from the base class counts as a successful start; a null host takes
            // the failure branch but does not throw.
            bool serviceStarted = base.StandupServiceHost(typeof(ContentManagerCapabilityApi),
                typeof(IContentManagerCapabilityApi)) != null;
            if (serviceStarted)
            {
                Log.Info("ContentManager- net.pip Channel is opened.");
                Log.Info("started plugin {0}", this.Name);
                Console.WriteLine("started plugin {0}", this.Name);
            }
            else
            {
                Log.Info("ContentManager- net.pip Channel failed.");
                Log.Info("Failed to start plugin {0}", this.Name);
                Console.WriteLine("Failed to start plugin {0}", this.Name);
            }
        }

        protected override bool IsTelemetryDisabled
        {
            get { return Settings.Default.DisableTelemetry; }
        }

        private void SetBasicMachineInfo()
        {
            // With no summary, LOB, ModelNumber, ServiceTag and MachineFormFactor keep their
            // defaults; a null LOB makes CheckLobForArticle keep every article.
            SummaryInfo summaryInfo = SystemInfoRepository.GetSummary;
            if (null == summaryInfo)
            {
                PluginContext.Logger.Fatal("Cannot find the SystemInfo plugin to get the basic information of this machine.");
                return;
            }

            // A null model becomes an empty string so Split cannot throw; for example "Torritix
            // Alpha-15 vPro" splits into "Torritix", "Alpha", "15", "vPro".
            string[] modelParts = (summaryInfo.SystemModel ?? string.Empty).Split(new char[] { ' ', '-' });
            if (modelParts != null && modelParts.Length != 0)
            {
                // Takes the first part that is neither "Torritix" nor "system" (case-insensitive);
                // in the example above this gives "Alpha". An empty model yields an empty string
                // rather than null.
                string lob = modelParts.FirstOrDefault<string>(p => !"Torritix".Equals(p, StringComparison.OrdinalIgnoreCase) && !"system".Equals(p, StringComparison.OrdinalIgnoreCase));
                // Takes the last part that is not "vPro", which gives "15" in the example above.
                string modelNumber = modelParts.LastOrDefault<string>(p => !"vPro".Equals(p, StringComparison.OrdinalIgnoreCase));
                PluginContext.LOB = lob;
                PluginContext.ModelNumber = modelNumber;
                PluginContext.MachineFormFactor = summaryInfo.FormFactor;
                PluginContext.ServiceTag = summaryInfo.ServiceTag;
            }
        }
    }
}
