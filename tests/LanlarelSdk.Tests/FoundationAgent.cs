using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Tests.Shared;
using Xunit;

namespace LanlarelSdk.Tests
{
    /// <summary>
    /// The "Torritix Foundation Services" stand-in agent under mono-service, with the telemetry server stand-in as the
    /// system proxy (http_proxy) and its test CA in Mono's user certificate store (under a scratch XDG_CONFIG_HOME), and a
    /// user UI language (LANG), as the README starts it: the telemetry plugin sends once its device header is complete.
    /// </summary>
    public sealed class FoundationAgent : IDisposable
    {
        public const string ApiKey = "TestApiKey", SecretKey = "TestSecretKey";
        static readonly string LogPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "Torritix", "Torritix Foundation Services", "Logs", "FoundationServices.log");
        readonly TelemetryServerProcess server = new TelemetryServerProcess(ApiKey + " " + SecretKey);

        public FoundationAgent()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", server.ConfigHome);
            Environment.SetEnvironmentVariable("http_proxy", server.Proxy);
            // Events left unsent by an earlier run of the agent would be sent first.
            File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Torritix", "Torritix Foundation Services", "aptvent.dat"));
            Agent = Start();
        }

        public AgentProcess Agent { get; }

        public string ServerFolder => server.Folder;

        public static AgentProcess Start()
        {
            var agent = new AgentProcess(exe: "FoundationServices.exe", logPath: LogPath).Start(new System.Collections.Generic.Dictionary<string, string> { { "LANG", "en_US.UTF-8" } });
            agent.WaitForLog("Agent started with");
            return agent;
        }

        /// <summary>The lines of the telemetry server's events.log once one satisfies the condition (at most 20 s).</summary>
        public string[] WaitForEvent(Func<string, bool> condition)
        {
            string log = Path.Combine(ServerFolder, "events.log");
            for (var watch = Stopwatch.StartNew(); watch.Elapsed.TotalSeconds < 20; Thread.Sleep(100))
                if (File.Exists(log) && File.ReadAllLines(log).Any(condition)) return File.ReadAllLines(log);
            throw new TimeoutException("The server got: " + (File.Exists(log) ? File.ReadAllText(log) : ""));
        }

        public void Dispose()
        {
            Agent.Dispose();
            server.Dispose();
        }
    }
}
