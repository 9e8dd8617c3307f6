using System.Linq;

namespace Torritix.Tribbles.Plugins.Apollo.Constants
{
    /// <summary>
    /// ApolloConstants
    /// </summary>
    static class ApolloConstants
    {
        /// <summary>
        /// PluginName
        /// </summary>
        public const string PluginName = "Apollo";
        /// <summary>
        /// PluginId
        /// </summary>
        public const string PluginId = "{5CA45EAD-FCDF-4AF4-88A5-D508EC99036C}";
        /// <summary>
        /// PluginDescription
        /// </summary>
        public const string PluginDescription = "Provides the capabilities to update config from Azure server";
        /// <summary>
        /// DownloadDomain
        /// </summary>
        public static readonly string DownloadDomain = "cloudappconfig.blob.core.windows.net";
    }
}
