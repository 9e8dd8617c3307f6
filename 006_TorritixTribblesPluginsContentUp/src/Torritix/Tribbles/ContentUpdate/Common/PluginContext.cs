using System;
using Torritix.Tribbles.Common.Logging;
using Torritix.Tribbles.Plugins.SystemInfo;

namespace Torritix.Tribbles.ContentUpdate.Common
{
    /// <summary>
    /// What the ContentUpdate plugin knows of its host and machine. Internal: 005 ContentManager has its own
    /// PluginContext and imports this namespace too.
    /// </summary>
    internal static class PluginContext
    {
        private static ILog logger;
        private static string language;

        internal static ILog Logger
        {
            get { return logger ?? (logger = new EmptyLogger()); }
            set { logger = value; }
        }

        /// <summary>The OS caption, e.g. "Microsoft Windows 10 Home".</summary>
        internal static string OS
        {
            get { return SystemInfoRepository.GetOSInfo.Name ?? string.Empty; }
        }

        /// <summary>The user's UI language, e.g. "fr-FR".</summary>
        internal static string Language
        {
            get { return language ?? (language = PluginUtils.GetLanguage()); }
        }

        /// <summary>The plugin's HKLM key, Software\Torritix\Torritix Help &amp; Support\ContentUpdate.</summary>
        internal static string PluginRegRoot
        {
            get { return (AppDomain.CurrentDomain.GetData("LocalRegistry") as string ?? "Software\\Torritix") + "\\Torritix Help & Support\\ContentUpdate"; }
        }
    }
}
