namespace Torritix.Tribbles.Plugins.ContentUpdate.Properties
{
    // The application-scoped settings the plugin reads; the host exe's .config (applicationSettings) may override them.
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>Seconds between two checks of the content server.</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("86400")]
        public int UpdateCheckInterval
        {
            get { return (int)this["UpdateCheckInterval"]; }
        }

        /// <summary>The base address of the content server.</summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://content.example/HelpAndSupport/")]
        public string ContentServerUri
        {
            get { return (string)this["ContentServerUri"]; }
        }
    }
}
