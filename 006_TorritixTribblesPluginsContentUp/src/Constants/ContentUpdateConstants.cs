/*
 * Holds the plugin's identity constants: its name, version strings, GUID identifier and
 * description, plus the version expected of the system information plugin.
 */
namespace Torritix.Tribbles.Plugins.ContentUpdate.Constants
{
    public class ContentUpdateConstants
    {
        #region Plugin Attributes
        public const string PluginName = "ContentUpdate";
        public const string PluginVersion = "2.0.2";
        public const string AssemblyVersion = PluginVersion + ".0";
        public const string AssemblyFileVersion = AssemblyVersion;
        public const string PluginId = "{D040D062-A338-45F5-BF97-3B116B23DB92}";
        public const string PluginDescription = "This is a content update plugin.";
        #endregion

        #region Reference Ids and PluginVersions
        public const string SystemInfoPluginVersion = "2.0.1";
        #endregion

    }
}
