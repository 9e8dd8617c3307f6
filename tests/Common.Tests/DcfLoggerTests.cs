/*
 * Sets a verbosity mask in the registry and logs once at each level through DcfLogger, which wraps
 * a Log and LogFile. It then reads the log file to see which messages the mask let through.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Torritix.Client.Framework.Common;
using Torritix.Tribbles.Common.Logging;
using Xunit;

namespace Common.Tests
{
    public class DcfLoggerTests
    {
        [Fact]
        public void WritesFormattedMessagesOfTheLevelsItsVerbosityLetsThrough()
        {
            string product = "CommonTests" + Guid.NewGuid().ToString("N");
            string regPath = "SOFTWARE\\Torritix\\" + product;
            // The mask is 1 | 4 = 5, so the Debug and Warning lines below must not appear in the
            // file.
            Registry.LocalMachine.CreateSubKey(regPath).SetValue("LogVerbosity", 1 | 4); // Error and Info
            AppDomain.CurrentDomain.SetData("LocalData", Path.Combine(Path.GetTempPath(), product));
            LogFile logFile = new LogFile("MDLC", product, null, null);

            ILog logger = new DcfLogger(new Log("MDLC", logFile, regPath));
            // Format arguments are applied before the text is written, so the file holds "info 2"
            // rather than the raw template.
            logger.Debug("debug {0}", 1);
            logger.Info("info {0}", 2);
            logger.Warning("warning");
            logger.Error(new InvalidOperationException("boom"));

            string text = File.ReadAllText(Path.Combine(logFile.RootFolder, "MDLC.log"));
            Assert.DoesNotContain("debug 1", text);
            Assert.Contains("info 2", text);
            Assert.DoesNotContain("warning", text);
            // An exception logged at Error shows up as its type name, a colon and its message.
            Assert.Contains("InvalidOperationException: boom", text);
        }
    }
}
