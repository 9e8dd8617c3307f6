using System;
using log4net.Config;
using Torritix.Tribbles.Common.Logging;

namespace LearningCenterApp.Utils.Log
{
    /// <summary>
    /// The app's logger: the Tribbles ILog over log4net, set up by the log4net section of the
    /// app config (App.ChooseConfig configures log4net again once it has swapped in the default
    /// config). Debug lines are written only when the setting IsDebugLogEnabled is on.
    /// </summary>
    public sealed class LogManager : ILog
    {
        private static readonly LogManager logger = new LogManager();
        private readonly log4net.ILog log;

        private LogManager()
        {
            XmlConfigurator.Configure();
            log = log4net.LogManager.GetLogger(typeof(LogManager));
        }

        public static ILog Logger
        {
            get { return logger; }
        }

        public void Debug(string message) { if (Utils.IsDebugLogEnabled) log.Debug(message); }
        public void Debug(string format, params object[] args) { if (Utils.IsDebugLogEnabled) log.DebugFormat(format, args); }
        public void Debug(Exception ex) { if (Utils.IsDebugLogEnabled) log.Debug(ex.Message, ex); }

        public void Info(string message) { log.Info(message); }
        public void Info(string format, params object[] args) { log.InfoFormat(format, args); }
        public void Info(Exception ex) { log.Info(ex.Message, ex); }

        public void Warning(string message) { log.Warn(message); }
        public void Warning(string format, params object[] args) { log.WarnFormat(format, args); }
        public void Warning(Exception ex) { log.Warn(ex.Message, ex); }

        public void Error(string message) { log.Error(message); }
        public void Error(string format, params object[] args) { log.ErrorFormat(format, args); }
        public void Error(Exception ex) { log.Error(ex.Message, ex); }

        public void Fatal(string message) { log.Fatal(message); }
        public void Fatal(string format, params object[] args) { log.FatalFormat(format, args); }
        public void Fatal(Exception ex) { log.Fatal(ex.Message, ex); }
    }
}
