/*
 * Gives the component one shared log4net file logger and a helper for Windows event log entries.
 * The first GetClientLogger call configures log4net, builds a named logger whose level comes from
 * the configured default, and attaches a size-limited file appender that writes to a per-user
 * file; later calls return the same logger. Event log writes register the event source on first
 * use and never throw to the caller.
 */
using log4net;
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;

namespace ExternalSoldeVios
{
    public static class Logging
    {
        /// <summary>
        /// The current user name is part of the file name, so each user account writes to its own
        /// log file.
        /// </summary>
        public static readonly string MainLogFileName = Path.Combine(Constants.File.LogPath, string.Format("DU_API_DLL ({0}).log", Environment.UserName));

        static ILog _mainLogger;
        static ILog _serviceLogger;

        static bool _isLog4NetConfigured;
        static bool _eventLogInitialized;

        public static string EventLogSource = @"Update";
        public static string EventLogName = "Torritix";

        /// <summary>
        /// Synchronized on a static method locks on the Logging type, so concurrent first calls
        /// create the logger only once.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static ILog GetClientLogger()
        {
            return GetClientLogger("Debug");
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public static ILog GetClientLogger(string level)
        {
            if (_mainLogger == null)
            {
                CreateLogger(ref _mainLogger, "Update", Logging.MainLogFileName);
            }
            return _mainLogger;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void InitEventLog()
        {
            if (_eventLogInitialized)
                return;

            var logNameForExistingEventSource = EventLog.LogNameFromSourceName(EventLogSource, Environment.MachineName);
            // A source can belong to only one log, so a source registered under another log is
            // removed and then re-created under EventLogName.
            if (EventLog.SourceExists(EventLogSource) && logNameForExistingEventSource != EventLogName)
                EventLog.DeleteEventSource(EventLogSource);
            if (!EventLog.SourceExists(EventLogSource))
                EventLog.CreateEventSource(EventLogSource, EventLogName);

            _eventLogInitialized = true;
        }

        /// <summary>
        /// Any failure, whether in source setup or in the write itself, is swallowed, so the entry
        /// is simply lost.
        /// </summary>
        public static void WriteEventLogEntry(string message, EventLogEntryType type)
        {
            try
            {
                if (!_eventLogInitialized)
                    InitEventLog();

                EventLog.WriteEntry(EventLogSource, message, type);
            }
            catch (Exception)
            {
                // do not allow our logging to crash the callers
            }
        }

        static void CreateLogger(ref ILog logger, string baseLoggerName, string filename)
        {
            // The flag stops log4net's basic configuration from being applied again if another
            // logger is created.
            if (!_isLog4NetConfigured)
            {
                log4net.Config.BasicConfigurator.Configure();
                _isLog4NetConfigured = true;
            }

            string loggerName = string.Format("{0}Logger", baseLoggerName);
            string appenderName = string.Format("{0}LoggerAppender", baseLoggerName);

            logger = LogManager.GetLogger(loggerName);
            SetLevel(loggerName, Constants.ConfigDefault.LogLevel);
            AddAppender(loggerName, CreateAppender(appenderName, filename));
        }

        static void SetLevel(string loggerName, string levelName)
        {
            log4net.Repository.Hierarchy.Logger logger = (log4net.Repository.Hierarchy.Logger)LogManager.GetLogger(loggerName).Logger;
            logger.Level = logger.Hierarchy.LevelMap[levelName];
        }

        static log4net.Appender.IAppender CreateAppender(string name, string fileName)
        {
            log4net.Appender.RollingFileAppender appender = new log4net.Appender.RollingFileAppender();
            appender.Name = name;
            appender.File = fileName;
            appender.AppendToFile = true;
            appender.LockingModel = new log4net.Appender.FileAppender.MinimalLock(); // To relinquish lock after each write
            appender.MaxFileSize = Constants.File.MaxLogFileSizeInBytes;
            // With zero backups and size rolling, log4net truncates the file when it reaches
            // MaxFileSize instead of keeping older files.
            appender.MaxSizeRollBackups = 0;
            appender.RollingStyle = log4net.Appender.RollingFileAppender.RollingMode.Size;

            log4net.Layout.PatternLayout layout = new log4net.Layout.PatternLayout();
            layout.ConversionPattern = "%utcdate [%t] %-5p %m    [%method]%n";

            // Options take effect only once activated after the properties are set, and the
            // appender is activated last so that it opens the file with its final layout.
            layout.ActivateOptions();
            appender.Layout = layout;
            appender.ActivateOptions();

            return appender;
        }

        static void AddAppender(string loggerName, log4net.Appender.IAppender appender)
        {
            log4net.Repository.Hierarchy.Logger logger = (log4net.Repository.Hierarchy.Logger)LogManager.GetLogger(loggerName).Logger;
            logger.AddAppender(appender);
        }
    }
}
