using System.Configuration;

namespace LearningCenterApp.Properties
{
    /// <summary>
    /// The app's settings, read from the section LearningCenterApp.Properties.Settings of the
    /// app config (appdefault.config when no signed config is found).
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>Where the Torritix Update download config is; kept encrypted (DecryptAES).</summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("")]
        public string DUDownloadConfigUri
        {
            get { return (string)this["DUDownloadConfigUri"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("")]
        public string DUMinimumVersion
        {
            get { return (string)this["DUMinimumVersion"]; }
        }

        /// <summary>Saves each article page as loaded (HtmlArticle).</summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("False")]
        public bool HtmlDebugMod
        {
            get { return (bool)this["HtmlDebugMod"]; }
        }

        [ApplicationScopedSetting]
        [DefaultSettingValue("False")]
        public bool IsDebugLogEnabled
        {
            get { return (bool)this["IsDebugLogEnabled"]; }
        }
    }
}
