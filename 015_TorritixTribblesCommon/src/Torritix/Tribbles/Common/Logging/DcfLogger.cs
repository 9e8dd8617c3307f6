/*
 * Adapts ILog to the framework Log, with plain, format and exception overloads at each of five
 * levels. The format overloads run string.Format before Log sees the message, so the formatting
 * cost is paid even at a suppressed level, and a placeholder with no matching argument throws
 * FormatException to the caller.
 */
using System;
using Torritix.Client.Framework.Common;

namespace Torritix.Tribbles.Common.Logging
{
    /// <summary>
    /// ILog over the framework's Log: formats the message (or the exception's text) and hands it
    /// to the Log, which decides by its verbosity whether it is written.
    /// </summary>
    public class DcfLogger : ILog
    {
        /// <summary>
        /// The constructor does not null-check this; a null Log fails at the first logging call.
        /// </summary>
        private readonly Log log;

        public DcfLogger(Log log)
        {
            this.log = log;
        }

        public void Debug(string message) { log.Debug(message); }
        public void Debug(string format, params object[] args) { log.Debug(string.Format(format, args)); }
        /// <summary>
        /// ex.ToString() carries the type, message, stack trace and inner exceptions; a null ex
        /// throws NullReferenceException.
        /// </summary>
        public void Debug(Exception ex) { log.Debug(ex.ToString()); }

        public void Info(string message) { log.Info(message); }
        public void Info(string format, params object[] args) { log.Info(string.Format(format, args)); }
        public void Info(Exception ex) { log.Info(ex.ToString()); }

        public void Warning(string message) { log.Warning(message); }
        public void Warning(string format, params object[] args) { log.Warning(string.Format(format, args)); }
        public void Warning(Exception ex) { log.Warning(ex.ToString()); }

        public void Error(string message) { log.Error(message); }
        public void Error(string format, params object[] args) { log.Error(string.Format(format, args)); }
        public void Error(Exception ex) { log.Error(ex.ToString()); }

        public void Fatal(string message) { log.Fatal(message); }
        public void Fatal(string format, params object[] args) { log.Fatal(string.Format(format, args)); }
        public void Fatal(Exception ex) { log.Fatal(ex.ToString()); }
    }
}
