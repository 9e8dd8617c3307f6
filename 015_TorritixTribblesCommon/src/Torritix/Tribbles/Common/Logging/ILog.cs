/*
 * Declares five severity levels, Debug, Info, Warning, Error and Fatal. Each level has three
 * overloads: a plain message, a composite format string with params arguments, or an exception.
 * What is written, and where, is left to each implementation; EmptyLogger writes nothing.
 */
using System;

namespace Torritix.Tribbles.Common.Logging
{
    /// <summary>
    /// The logger that the service, the plugins and the framework write to.
    /// </summary>
    public interface ILog
    {
        void Debug(string message);
        void Debug(string format, params object[] args);
        void Debug(Exception ex);

        void Info(string message);
        void Info(string format, params object[] args);
        void Info(Exception ex);

        void Warning(string message);
        void Warning(string format, params object[] args);
        void Warning(Exception ex);

        void Error(string message);
        void Error(string format, params object[] args);
        void Error(Exception ex);

        void Fatal(string message);
        void Fatal(string format, params object[] args);
        void Fatal(Exception ex);
    }
}
