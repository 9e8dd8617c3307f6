/*
 * Subclass whose LogEvent override sends every event straight to AppTelemetryRepo.LogEvent,
 * skipping the base class's null and key checks while all public LogXxx methods stay the same.
 */
using Torritix.Client.Framework;
using Torritix.Tribbles.Plugins.SystemInfo;
using Torritix.Tribbles.Plugins.AppTelemetry.Contracts;
using Torritix.Tribbles.Plugins.AppTelemetry.Repository;
using Torritix.Tribbles.Plugins.AppTelemetry.Constants;
using Torritix.Tribbles.Plugins.AppTelemetry.Properties;
using Torritix.Tribbles.Common.Logging;

namespace Torritix.Tribbles.Plugins.AppTelemetry.Capabilities
{
    public class LANLARELAppTelemetryApi : AppTelemetryApi
    {
        protected override Response LogEvent(LoggerEventObj eventObj)
        {
            // A null event or empty keys therefore go to the repository without the base class
            // messages.
            return AppTelemetryRepo.LogEvent(eventObj);
        }
    }
}
