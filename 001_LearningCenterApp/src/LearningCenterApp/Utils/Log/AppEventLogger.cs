/*
 * Writes app messages to the Windows event log under one fixed source in the Application log,
 * mapping each level to an entry type. Debug and Info both write Information entries, and Error
 * and Fatal both write Error entries.
 */
using System.Diagnostics;
using Torritix.Client.Framework;
using Torritix.Tribbles.Common.Logging;

namespace LearningCenterApp.Utils.Log
{
    /// <summary>
    /// For Windows OS event logging.
    /// </summary>
    public class AppEventLogger
    {
        private static readonly string appSource;
        private static readonly string appLog;

        /// <summary>
        /// Registers the source once per process if it is missing; creating a source usually needs
        /// administrator rights. Failures here and in Log go to an empty handler, so logging fails
        /// silently.
        /// </summary>
        static AppEventLogger()
        {
            appSource = "TorritixHelpSupport-UI";
            appLog = "Application";

            Tryblock.Run(() =>
            {
                if (!EventLog.SourceExists(appSource))
                {
                    EventLog.CreateEventSource(appSource, appLog);
                }
            }, null, ex => { });
        }

        private static void Log(string message, EventLogEntryType type)
        {
            Tryblock.Run(() => EventLog.WriteEntry(appSource, message, type), null, ex => { });
        }

        //Debug
        public static void Debug(string message)
        {
            Log(message, EventLogEntryType.Information);
        }

        //Info
        public static void Info(string message)
        {
            Log(message, EventLogEntryType.Information);
        }

        //Warning
        public static void Warning(string message)
        {
            Log(message, EventLogEntryType.Warning);
        }

        //Error
        public static void Error(string message)
        {
            Log(message, EventLogEntryType.Error);
        }

        //Fatal, Failure
        public static void Fatal(string message)
        {
            Log(message, EventLogEntryType.Error);
        }
    }
}
