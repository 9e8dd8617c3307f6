/*
 * Holds the plugin's identity strings and three endpoint addresses for logging events, one each
 * for production, test and development.
 */
using System;

namespace Torritix.Tribbles.Plugins.AppTelemetry.Constants
{
    public static class AppTelemetryConstants
    {
        public const string PluginName = "AppTelemetry";
        public const string SystemInfoPluginVersion = "1.1.0";
        public const string PluginId = "{4b930521-171b-4491-906f-03318eb4d71b}";
        public const string PluginDescription = "Provides the capabilities to log application events to the DAWS server";

        /// <summary>
        /// Declared static readonly rather than const, so callers read the value at run time
        /// instead of having it compiled in.
        /// </summary>
        public static readonly String DawsUriProd = "https://telemetry.example/Action/LogEvent";
        public static readonly String DawsUriTest = "https://telemetry-test.example/Action/LogEvent";
        public static readonly String DawsUriDev = "https://telemetry-dev.example/action/logevent";
    }
}
