using Torritix.Tribbles.Common;

namespace Torritix.Tribbles.ContentUpdate.Common
{
    public interface IContentFlusher
    {
        /// <summary>Set when the content repository no longer matches its manifests; the next update check then fetches everything again.</summary>
        bool IsTamperingDetected { get; set; }
    }

    /// <summary>Keeps the tampering flag as the registry value TamperingDetected of the plugin's key, shared by ContentManager and ContentUpdate.</summary>
    public class ContentFlushProvider : IContentFlusher
    {
        private const string ValueName = "TamperingDetected";

        public bool IsTamperingDetected
        {
            get { return ConfigurationMgr.GetValueByFullPath(PluginContext.PluginRegRoot + "\\" + ValueName) == bool.TrueString; }
            set { ConfigurationMgr.SetValueByFullPath(PluginContext.PluginRegRoot, ValueName, value.ToString()); }
        }
    }
}
