using Torritix.Tribbles.Common.Logging;
using Torritix.Tribbles.Plugins.SystemInfo;

namespace Torritix.Tribbles.Plugins
{
    /// <summary>
    /// Provide a context for dealing with some static resources.
    /// </summary>
    internal static class PluginContext
    {
        private static ILog logger = null;

        private static string serviceName = string.Empty;

        /// <summary>
        /// Gets or sets Logger.
        /// </summary>
        public static ILog Logger
        {
            get
            {
                if (logger == null)
                {
                    logger = new EmptyLogger();
                }

                return logger;
            }
            set
            {
                logger = value;
            }
        }

        /// <summary>
        /// Gets or sets ServiceName.
        /// </summary>
        public static string ServiceName
        {
            get
            {
                return serviceName;
            }
            set
            {
                serviceName = value;
            }
        }

        /// <summary>
        /// Gets or sets Wmi Capability.
        /// </summary>
        public static ISystemInfoCapabilitiesApi WMICapability { get; set; }

        /// <summary>
        /// Gets or sets the Language.
        /// </summary>
        public static string Language { get; set; }
    }
}
