/*
 * Holds process-wide static state shared by the content manager: a logger, the service name, and
 * machine details (line of business, service tag, model number, form factor) that the plugin fills
 * in at startup. OS name and language come from SystemInfoRepository. Language is read once and
 * cached, and the content repository root is recomputed on every read.
 */
using System;
using System.IO;

using Torritix.Tribbles.Common.Logging;
using Torritix.Tribbles.Plugins.SystemInfo;

namespace Torritix.Tribbles.ContentManager.Plugins
{
    public static class PluginContext
    {
        private static string osLanguage;
        private static ILog logger = null;
        private static string serviceName = string.Empty;

        public static ILog Logger 
        {
            get
            {
                // Creates the fallback lazily, so reads never return null; assigning null makes
                // the next read create a fresh EmptyLogger.
                if(null == logger)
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

        public static string LOB
        {
            get;
            set;
        }

        public static string ServiceTag
        {
            get;
            set;
        }

        public static string ModelNumber
        {
            get;
            set;
        }

        public static string OS
        {
            get
            { 
                // Not cached, so each read queries SystemInfoRepository again.
                return SystemInfoRepository.GetOSInfo.Name;
            }
        }

        public static string Language
        {
            get
            {
                // A null or empty value, including one assigned through the setter, makes the next
                // read fetch the OS language again.
                if (string.IsNullOrEmpty(osLanguage))
                {
                    osLanguage = SystemInfoRepository.GetOSInfo.OSLanguage;
                }
                return osLanguage;
            }
            set
            {
                osLanguage = value;
            }
        }

        public static FormFactor MachineFormFactor
        {
            get;
            set;
        }

        public static string ContentRepoRoot
        {
            get
            {
                // Built on each read from the machine-wide common application data folder plus the
                // configured relative path; ContentRepository compares against this value to
                // choose its loading branch.
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Torritix.Tribbles.Plugins.ContentManager.Configuration.Config.ContentRepoRelativePath);
            }
        }
    }
}
