using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

// Every agent listens on the same fixed ports, so tests that start one run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests.Shared
{
    // Starts MDLCSvc.exe (or another agent exe of the build, with its log) as the README does (mono-service, from its
    // folder) on a copy of the build output, and stops it with SIGTERM as the service manager does. The registry is the
    // test run's (MONO_REGISTRY_PATH, inherited).
    public sealed class AgentProcess : IDisposable
    {
        public static readonly string RepoRoot = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(AgentProcess).Assembly.Location), "..", "..", "..", ".."));
        public static readonly string LogPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Torritix", "Torritix Help & Support", "Logs", "MDLCSvc.log");

        public readonly string Folder = Path.Combine(Path.GetTempPath(), "mdlcsvc-" + Guid.NewGuid().ToString("N"));
        readonly string exe, logPath;
        readonly long logStart;
        Process process;

        public AgentProcess(Action<string> prepare = null, string exe = "MDLCSvc.exe", string logPath = null)
        {
            this.exe = exe;
            this.logPath = logPath ?? LogPath;
            Directory.CreateDirectory(Folder);
            foreach (string file in Directory.GetFiles(Path.Combine(RepoRoot, "out")))
                File.Copy(file, Path.Combine(Folder, Path.GetFileName(file)));
            prepare?.Invoke(Folder);
            logStart = File.Exists(this.logPath) ? new FileInfo(this.logPath).Length : 0;
        }

        public static void SetOobe(bool complete)
        {
            using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Setup\State"))
                key.SetValue("ImageState", complete ? "IMAGE_STATE_COMPLETE" : "IMAGE_STATE_UNDEPLOYABLE");
        }

        public AgentProcess Start(IDictionary<string, string> environment = null)
        {
            var psi = new ProcessStartInfo("mono-service", "--no-daemon -l:service.lock " + exe) { WorkingDirectory = Folder, UseShellExecute = false };
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            psi.EnvironmentVariables["WMI_MACHINE_FILE"] = Path.Combine(RepoRoot, "stubs", "System.Management", "machine.xml");
            // The plugins reach their outside servers through the system proxy: unless a test gives its proxy stand-in,
            // a closed loopback port, so that nothing leaves the machine (Mono's proxy bypasses loopback addresses).
            if (string.IsNullOrEmpty(psi.EnvironmentVariables["http_proxy"]))
                psi.EnvironmentVariables["http_proxy"] = "http://127.0.0.1:9";
            foreach (var pair in environment ?? new Dictionary<string, string>())
                psi.EnvironmentVariables[pair.Key] = pair.Value;
            process = Process.Start(psi);
            return this;
        }

        // What the agent's log says since this agent was prepared.
        public string Log
        {
            get
            {
                if (!File.Exists(logPath)) return "";
                using (var stream = new FileStream(logPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (var reader = new StreamReader(stream))
                {
                    stream.Seek(logStart, SeekOrigin.Begin);
                    return reader.ReadToEnd();
                }
            }
        }

        public void WaitForLog(string text, int seconds = 60)
        {
            for (var watch = Stopwatch.StartNew(); watch.Elapsed.TotalSeconds < seconds; Thread.Sleep(200))
                if (Log.Contains(text)) return;
            Assert.Fail("The agent's log did not say \"" + text + "\":\n" + Log);
        }

        public bool WaitForExit(int seconds) => process.WaitForExit(seconds * 1000);

        public void Stop()
        {
            if (process == null || process.HasExited) return;
            Process.Start("kill", "-TERM " + process.Id).WaitForExit();
            if (!process.WaitForExit(30000)) process.Kill();
        }

        public void Dispose()
        {
            Stop();
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
