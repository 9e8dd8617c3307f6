/*
 * Holds the plugin's identity strings: name, versions, identifier and description; the plugin
 * class reads several of them for its attribute, properties and log messages.
 */
namespace ALBEDEX.Plugin.AppService.Constants
{
    public class Constants
    {
        // Plugin
        public const string PluginName = @"AppService";
        public const string PluginVersion = @"1.0.0";
        public const string AssemblyVersion = @"1.0.0.0";
        public const string AssemblyFileVersion = @"1.0.0.2";
        public const string PluginId = @"{F8C05BB6-A62A-4128-B0F4-8DBEEEDE1E97}";
        public const string PluginDescription = @"Provides services for application";
    }
}
