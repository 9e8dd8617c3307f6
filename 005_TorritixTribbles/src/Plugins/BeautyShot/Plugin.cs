using System.IO;
using System.Threading.Tasks;
using Torritix.Client.Framework.Common;
using Torritix.Client.Framework.Plugin;
using Torritix.Tribbles.Plugins.BeautyShot.Capabilities;

namespace Torritix.Tribbles.Plugins.BeautyShot
{
    /// <summary>
    /// The BeautyShot plugin: serves the picture of this machine that the application shows on its device page, and
    /// that the application pings before it starts.
    /// </summary>
    [PluginInfo(Name = "BeautyShot", Version = "2.0.2", Id = "{6C72BDD0-C04B-4904-8A22-9DDA2433B50C}",
        Description = "This is the provider of the picture of this machine.")]
    class Plugin : LANLARELBasePlugin
    {
        public Plugin(Torritix.Client.Framework.Agent.IAgent agent)
            : base(agent)
        {
            Instance = this;
        }

        internal static Plugin Instance { get; private set; }

        public override string Description
        {
            get { return "This is the provider of the picture of this machine."; }
        }

        public override string Id
        {
            get { return "{6C72BDD0-C04B-4904-8A22-9DDA2433B50C}"; }
        }

        public override string Name
        {
            get { return "BeautyShot"; }
        }

        public override string FullVersion
        {
            get { return "2.0.2.0"; }
        }

        protected override bool IsTelemetryDisabled
        {
            get { return false; }
        }

        protected override void OnStarting()
        {
            if (StandupServiceHost(typeof(BeautyShotCapabilityApi), typeof(IBeautyShotCapabilityApi)) == null)
            {
                Log.Error("Failed to start plugin {0}", Name);
            }
        }
    }
}

namespace Torritix.Tribbles.Plugins.BeautyShot.Capabilities
{
    /// <summary>The picture of this machine: beautyshot.png in the plugin's data folder when one is stored there, else none.</summary>
    public class BeautyShotCapabilityApi : IBeautyShotCapabilityApi
    {
        public Task<string> GetBeautyShotOfCurrentMachine()
        {
            string path = Path.Combine(Plugin.Instance.AppDataRoot, "beautyshot.png");
            return Task.FromResult(File.Exists(path) ? path : string.Empty);
        }
    }
}
