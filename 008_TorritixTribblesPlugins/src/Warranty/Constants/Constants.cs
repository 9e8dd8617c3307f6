namespace Torritix.Tribbles.Plugins.Warranty.Constants
{
    /// <summary>
    /// constants for warranty plugin
    /// </summary>
    public class Constants
    {
        /// <summary>
        /// module name for warranty plugin
        /// </summary>
        public const string PluginName = "Warranty";

        /// <summary>
        /// /version of warranty plugin
        /// </summary>
        public const string PluginVersion = "2.0.2";

        /// <summary>
        /// assemby version of warranty plugin
        /// </summary>
        public const string AssemblyVersion = "2.0.2.0";

        /// <summary>
        /// assembly's file version of warranty plugin
        /// </summary>
        public const string AssemblyFileVersion = "2.0.2.0";

        /// <summary>
        /// plugin id 
        /// </summary>
        public const string PluginId = "{7A00FE18-70D1-4C8B-AE1D-E68B6DEE3EE8}";

        /// <summary>
        /// Description for warranty plugin
        /// </summary>
        public const string PluginDescription = "Provides the registration and warranty information of current machine.";

        /// <summary>
        /// version of systeminfo plugin dependency
        /// </summary>
        public const string SystemInfoPluginVersion = "2.0.1";
    }
}
