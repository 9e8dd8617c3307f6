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
    /// system proxy (http_proxy) and its test CA in Mono's user certificate store (under a scratch XDG_CONFIG_HOME).
    /// </summary>
    public sealed class FoundationAgent : IDisposable
    {
        public const string ApiKey = "TestApiKey", SecretKey = "TestSecretKey";
        static readonly string LogPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "Torritix", "Torritix Foundation Services", "Logs", "FoundationServices.log");
        readonly string work = Path.Combine(Path.GetTempPath(), "LanlarelSdk.Tests." + Guid.NewGuid().ToString("N"));
        readonly Process server;

        public FoundationAgent()
        {
            string here = Path.GetDirectoryName(typeof(FoundationAgent).Assembly.Location);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(work, "config"));
            Run("bash", $"\"{Path.Combine(here, "make-certs.sh")}\" \"{ServerFolder}\"");
            Run("cert-sync", $"--user --quiet \"{Path.Combine(ServerFolder, "ca.crt")}\"");
            File.WriteAllText(Path.Combine(ServerFolder, "keys.txt"), ApiKey + " " + SecretKey);
            server = Process.Start(new ProcessStartInfo("mono", $"\"{Path.Combine(here, "TelemetryServer.exe")}\" \"{ServerFolder}\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + server.StandardOutput.ReadLine().Split(':').Last());
            // Events left unsent by an earlier run of the agent would be sent first.
            File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Torritix", "Torritix Foundation Services", "aptvent.dat"));
            Agent = Start();
        }

        public AgentProcess Agent { get; }

        public string ServerFolder => Path.Combine(work, "server");

        public static AgentProcess Start()
        {
            var agent = new AgentProcess(exe: "FoundationServices.exe", logPath: LogPath).Start();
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
            server.Kill();
            Directory.Delete(work, true);
        }

        static void Run(string program, string arguments)
        {
            using (Process process = Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false }))
            {
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
            }
        }
    }
}
