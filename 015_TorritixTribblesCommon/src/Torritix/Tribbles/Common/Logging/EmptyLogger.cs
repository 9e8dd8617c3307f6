/*
 * Implements every ILog method with an empty body, so each of the five levels drops its plain
 * messages, its format strings with their arguments, and its exceptions. The format overloads
 * never format, so a malformed format string or a null argument array raises nothing here.
 */
using System;

namespace Torritix.Tribbles.Common.Logging
{
    /// <summary>
    /// A logger that discards everything.
    /// </summary>
    public class EmptyLogger : ILog
    {
        public void Debug(string message) { }
        public void Debug(string format, params object[] args) { }
        public void Debug(Exception ex) { }

        public void Info(string message) { }
        public void Info(string format, params object[] args) { }
        public void Info(Exception ex) { }

        public void Warning(string message) { }
        public void Warning(string format, params object[] args) { }
        public void Warning(Exception ex) { }

        public void Error(string message) { }
        public void Error(string format, params object[] args) { }
        public void Error(Exception ex) { }

        public void Fatal(string message) { }
        public void Fatal(string format, params object[] args) { }
        public void Fatal(Exception ex) { }
    }
}
