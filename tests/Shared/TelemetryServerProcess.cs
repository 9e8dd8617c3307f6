using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests.Shared
{
    // Starts the telemetry and cloud config server stand-in (stubs/TelemetryServer) as the README's start command does:
    // its test CA made by make-certs.sh and trusted by Mono's user certificate store (a scratch XDG_CONFIG_HOME), the key
    // pairs it accepts, and the proxy address the service is to get as http_proxy.
    public sealed class TelemetryServerProcess : IDisposable
    {
        public readonly string Work = Path.Combine(Path.GetTempPath(), "telemetry-server-" + Guid.NewGuid().ToString("N"));
        readonly Process server;

        public TelemetryServerProcess(params string[] keyPairs)
        {
            string here = Path.GetDirectoryName(typeof(TelemetryServerProcess).Assembly.Location);
            Run("bash", $"\"{Path.Combine(here, "make-certs.sh")}\" \"{Folder}\"");
            Run("cert-sync", $"--user --quiet \"{Path.Combine(Folder, "ca.crt")}\"");
            // Mono 6.8 builds its user store path in two steps without a lock (.mono, then .mono/new-certs): a process whose
            // first two TLS checks run at once may keep .mono/Trust as its trust store, and refuse every server after that.
            Run("ln", $"-s new-certs/Trust \"{Path.Combine(ConfigHome, ".mono", "Trust")}\"");
            File.WriteAllLines(Path.Combine(Folder, "keys.txt"), keyPairs);
            server = Process.Start(new ProcessStartInfo("mono", $"\"{Path.Combine(here, "TelemetryServer.exe")}\" \"{Folder}\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            Proxy = "http://127.0.0.1:" + server.StandardOutput.ReadLine().Split(':').Last();
        }

        public string Folder => Path.Combine(Work, "server");

        public string ConfigHome => Path.Combine(Work, "config");

        public string Proxy { get; }

        void Run(string program, string arguments)
        {
            var start = new ProcessStartInfo(program, arguments) { UseShellExecute = false };
            start.EnvironmentVariables["XDG_CONFIG_HOME"] = ConfigHome;
            using (Process process = Process.Start(start))
            {
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
            }
        }

        public void Dispose()
        {
            server.Kill();
            Directory.Delete(Work, true);
        }
    }
}
