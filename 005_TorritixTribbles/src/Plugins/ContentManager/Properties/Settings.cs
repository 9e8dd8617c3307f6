namespace Torritix.Tribbles.Plugins.ContentManager.Properties
{
    // The application-scoped settings the plugin reads; the host exe's .config (applicationSettings) may override them.
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool DisableTelemetry
        {
            get { return (bool)this["DisableTelemetry"]; }
        }
    }
}
