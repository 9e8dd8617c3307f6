using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Web;
using System.Xml.Linq;
using Tests.Shared;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

namespace Telemetry.Tests
{
    /// <summary>
    /// Sets up what the service's start command needs (see the README): the telemetry server stand-in as the system
    /// proxy (http_proxy), the test CA that issued its certificate in Mono's user certificate store (cert-sync --user,
    /// here under a scratch XDG_CONFIG_HOME), a user UI language (LANG); then runs MDLCSvc.exe under mono-service.
    /// </summary>
    public sealed class AgentFixture : IDisposable
    {
        public const string ApiKey = "TestApiKey", SecretKey = "TestSecretKey";
        private readonly TelemetryServerProcess server = new TelemetryServerProcess(
            ApiKey + " " + SecretKey, "YOUR_API_KEY YOUR_SECRET_KEY"); // the tests' key pair and the plugin settings' pair
        private readonly Dictionary<string, string> environment;

        public AgentFixture()
        {
            environment = new Dictionary<string, string>
            {
                { "http_proxy", server.Proxy },
                { "XDG_CONFIG_HOME", server.ConfigHome },
                { "LANG", "en_US.UTF-8" }
            };

            // The machine that the WMI stand-in describes to the service (AgentProcess).
            XDocument machine = XDocument.Load(Path.Combine(AgentProcess.RepoRoot, "stubs", "System.Management", "machine.xml"));
            User = machine.Descendants("UserName").First().Value;
            ServiceTag = machine.Descendants("class").First(c => (string)c.Attribute("name") == "Win32_BIOS").Element("instance").Element("SerialNumber").Value;
            AgentProcess.SetOobe(true);
            // The service's one heartbeat (30 s after start) is left to its own test, so it can't meet a failing server here.
            using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Torritix\Torritix Help & Support"))
                key.SetValue("LastHeartbeat", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            File.Delete(BufferFile);
            try
            {
                StartAgent();
            }
            catch
            {
                server.Dispose();
                throw;
            }
        }

        public static string User { get; private set; }

        public static string ServiceTag { get; private set; }

        public string ServerFolder => server.Folder;

        /// <summary>Where the AppTelemetry plugin keeps unsent events between runs (%ProgramData%\Torritix\&lt;service&gt;).</summary>
        public static string BufferFile => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "Torritix", "Torritix Help & Support", "aptvent.dat");

        public AgentProcess Agent { get; private set; }

        /// <param name="machineFile">A machine description of the test's for the WMI stand-in, or null for the example.</param>
        public void StartAgent(string machineFile = null)
        {
            Agent = new AgentProcess().Start(machineFile == null ? environment : new Dictionary<string, string>(environment) { { "WMI_MACHINE_FILE", machineFile } });
            Agent.WaitForLog("Agent started with");
        }

        /// <summary>Makes the server answer every request with this status, or as the server does when null.</summary>
        public void Fail(int? status)
        {
            string file = Path.Combine(ServerFolder, "status");
            if (status == null)
                File.Delete(file);
            else
                File.WriteAllText(file, status.ToString());
        }

        /// <summary>The requests the server got, oldest first, once they satisfy the condition (at most 20 s).</summary>
        public List<ServerEvent> WaitFor(Func<List<ServerEvent>, bool> condition)
        {
            string log = Path.Combine(ServerFolder, "events.log");
            for (DateTime end = DateTime.Now.AddSeconds(20); ; Thread.Sleep(100))
            {
                var events = File.Exists(log) ? File.ReadAllLines(log).Select(l => new ServerEvent(l)).ToList() : new List<ServerEvent>();
                if (condition(events))
                    return events;
                if (DateTime.Now > end)
                    throw new TimeoutException("The server got: " + string.Join(" | ", events));
            }
        }

        public void Dispose()
        {
            Agent.Dispose();
            server.Dispose();
            File.Delete(BufferFile);
        }
    }

    /// <summary>One line of the server's events.log: status, API key header, device info header, path and query.</summary>
    public sealed class ServerEvent
    {
        private readonly string line;

        public ServerEvent(string line)
        {
            this.line = line;
            string[] parts = line.Split('\t');
            Status = int.Parse(parts[0]);
            ApiKey = parts[1];
            DeviceInfo = parts[2];
            Query = HttpUtility.ParseQueryString(parts[3].Split('?').Last());
        }

        public int Status { get; }
        public string ApiKey { get; }
        public string DeviceInfo { get; }
        public NameValueCollection Query { get; }
        public string this[string field] => Query[field];

        public override string ToString() => line;
    }

    /// <summary>Runs the tests of a class in the order they are written (the frequency limit, once hit, holds for the process).</summary>
    public sealed class DeclarationOrder : ITestCaseOrderer
    {
        public IEnumerable<T> OrderTestCases<T>(IEnumerable<T> testCases) where T : ITestCase
        {
            return testCases.OrderBy(t => ((IReflectionMethodInfo)t.TestMethod.Method).MethodInfo.MetadataToken);
        }
    }
}
