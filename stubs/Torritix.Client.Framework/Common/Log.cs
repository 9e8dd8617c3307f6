/*
 * Stand-in for the maker's agent framework (Torritix.Client.Framework.Common): the file logger.
 * LogFile names the log folder (<data root>\<product>\Logs) and file (<prefix>.log); Log writes
 * one line per message to that file. Which levels are written comes from the bit mask
 * HKLM\<registryPath>\LogVerbosity when present (1 Error, 2 Warning, 4 Info, 8 Debug; Fatal always);
 * without it Error, Warning and Info are written.
 */
using System;
using System.Globalization;
using System.IO;
using Microsoft.Win32;

namespace Torritix.Client.Framework.Common
{
    public class LogFile
    {
        /// <summary>
        /// The last two arguments are passed as null by the only caller (014 Program.cs); what the
        /// maker's framework does with them is not known, so they are not used.
        /// </summary>
        public LogFile(string logPrefixName, string productName, string unused1, string unused2)
        {
            RootFolder = Path.Combine(FrameworkPaths.DataRoot, productName, "Logs");
            FilePath = Path.Combine(RootFolder, logPrefixName + ".log");
        }

        public string RootFolder { get; }

        internal string FilePath { get; }
    }

    public class Log
    {
        private const int ErrorBit = 1, WarningBit = 2, InfoBit = 4, DebugBit = 8;
        private static readonly object writeLock = new object();
        private readonly string name;
        private readonly LogFile logFile;
        private readonly int verbosity = ErrorBit | WarningBit | InfoBit;

        public Log(string name, LogFile logFile, string registryPath)
        {
            this.name = name;
            this.logFile = logFile;
            try
            {
                using (RegistryKey key = registryPath == null ? null : Registry.LocalMachine.OpenSubKey(registryPath))
                {
                    object value = key?.GetValue("LogVerbosity");
                    if (value != null)
                    {
                        verbosity = Convert.ToInt32(value, CultureInfo.InvariantCulture);
                    }
                }
            }
            catch (Exception)
            {
                // An unreadable setting leaves the default verbosity.
            }
        }

        public void Debug(string message) { Write(DebugBit, "DEBUG", message); }
        public void Info(string message) { Write(InfoBit, "INFO", message); }
        public void Warning(string message) { Write(WarningBit, "WARN", message); }
        public void Error(string message) { Write(ErrorBit, "ERROR", message); }
        public void Fatal(string message) { Write(0, "FATAL", message); }

        private void Write(int bit, string level, string message)
        {
            if (bit != 0 && (verbosity & bit) == 0)
            {
                return;
            }
            string line = string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] [{2}] {3}{4}",
                DateTime.Now, level, name, message, Environment.NewLine);
            try
            {
                lock (writeLock)
                {
                    Directory.CreateDirectory(logFile.RootFolder);
                    File.AppendAllText(logFile.FilePath, line);
                }
            }
            catch (Exception)
            {
                // Logging never fails its caller.
            }
        }
    }
}
