using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.Win32;
using Tests.Shared;
using Xunit;

namespace Apollo.Tests
{
    /// <summary>
    /// Sets up what the service's start command needs (see the README): the server stand-in as the system proxy
    /// (http_proxy) for the cloud config and telemetry names, its test CA in Mono's user certificate store (under a
    /// scratch XDG_CONFIG_HOME), a UI language (LANG), and the service manager stand-in first on PATH.
    /// </summary>
    public sealed class ServerFixture : IDisposable
    {
        private readonly TelemetryServerProcess server = new TelemetryServerProcess("YOUR_API_KEY YOUR_SECRET_KEY"); // the plugin's settings keys

        public ServerFixture()
        {
            Events = Path.Combine(server.Folder, "events.log");
            // CloudAddress: https://cloudappconfig.blob.core.windows.net/mdlc/{0}/ALBEDEX.Cloud.Config, {0} the product version.
            Served = Path.Combine(server.Folder, "cloud", "mdlc", AssemblyName.GetAssemblyName(Path.Combine(AgentProcess.RepoRoot, "out", "MDLCSvc.exe")).Version.ToString(), "ALBEDEX.Cloud.Config");
            Environment = new Dictionary<string, string>
            {
                { "http_proxy", server.Proxy },
                { "XDG_CONFIG_HOME", server.ConfigHome },
                { "LANG", "en_US.UTF-8" },
                { "PATH", Path.Combine(AgentProcess.RepoRoot, "stubs", "ServiceManager") + ":" + System.Environment.GetEnvironmentVariable("PATH") }
            };
            AgentProcess.SetOobe(true);
        }

        public Dictionary<string, string> Environment { get; }

        /// <summary>The file the cloud config server answers for this product version.</summary>
        public string Served { get; }

        /// <summary>The telemetry requests the server got.</summary>
        public string Events { get; }

        public void Dispose() => server.Dispose();
    }

    // The plugin's one job, run at each start of the service: fetch a newer cloud config beside the exe.
    public class ApolloTests : IClassFixture<ServerFixture>
    {
        private const string ApolloKey = @"Software\Torritix\Torritix Help & Support\Apollo";
        private readonly ServerFixture fixture;

        public ApolloTests(ServerFixture fixture)
        {
            this.fixture = fixture;
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(ApolloKey))
                key.DeleteValue("CloudVer", false);
            File.Delete(fixture.Served);
        }

        /// <summary>A config the Verifier accepts (signed, with the Signature section ignored), holding these Apollo settings.</summary>
        private static void WriteSignedConfig(string path, string apolloSettings = "")
        {
            const string client = "System.Configuration.ClientSettingsSection, System, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089";
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, $@"<?xml version=""1.0"" encoding=""utf-8""?>
<configuration>
  <configSections>
    <section name=""Signature"" type=""System.Configuration.IgnoreSection, System.Configuration, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a"" />
    <sectionGroup name=""applicationSettings"" type=""System.Configuration.ApplicationSettingsGroup, System, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089"">
      <section name=""Torritix.Tribbles.Plugins.Apollo.Properties.Settings"" type=""{client}"" requirePermission=""false"" />
    </sectionGroup>
  </configSections>
  <applicationSettings>
    <Torritix.Tribbles.Plugins.Apollo.Properties.Settings>{apolloSettings}</Torritix.Tribbles.Plugins.Apollo.Properties.Settings>
  </applicationSettings>
</configuration>");
            XmlSigner.Program.SignFile(path);
        }

        /// <summary>What read gives once it satisfies the condition, or after 20 s (Mono writes registry changes out after 3 s).</summary>
        private static string Eventually(Func<string> read, Func<string, bool> condition)
        {
            for (var watch = Stopwatch.StartNew(); watch.Elapsed.TotalSeconds < 20 && !condition(read()); Thread.Sleep(200)) { }
            return read();
        }

        private static string Text(string path) => File.Exists(path) ? File.ReadAllText(path) : "";

        private static string CloudVer()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(ApolloKey)) // closed, so that the next read loads it again
                return key?.GetValue("CloudVer") as string;
        }

        [Fact]
        public void ANewerConfigIsPlacedBesideTheExeRecordedReportedAndTheRestartAskedOfTheServiceManager()
        {
            WriteSignedConfig(fixture.Served);
            using (var agent = new AgentProcess().Start(fixture.Environment))
            {
                agent.WaitForLog("Restart success.");

                Assert.Equal(File.ReadAllText(fixture.Served), File.ReadAllText(Path.Combine(agent.Folder, "ALBEDEX.Cloud.Config")));
                Assert.NotNull(Eventually(CloudVer, v => v != null));
                Assert.Contains("additionalData1=ConfigUpdate", Eventually(() => Text(fixture.Events), t => t.Contains("ConfigUpdate")));
                Assert.Equal("stop Torritix Help & Support\nstart Torritix Help & Support\n",
                    Eventually(() => Text(Path.Combine(agent.Folder, "services.log")), t => t.Contains("start ")));
            }
        }

        [Fact]
        public void TheNextStartAppliesTheFetchedConfigAndAsksOnlyForANewerOne()
        {
            WriteSignedConfig(fixture.Served);
            using (var agent = new AgentProcess().Start(fixture.Environment))
            {
                agent.WaitForLog("Update success.");
                agent.Stop();
                agent.Start(fixture.Environment);

                agent.WaitForLog("No update available"); // 304: the server's file is not newer than If-Modified-Since
                Assert.Contains("Found Local, modified date:", agent.Log);
                Assert.Contains("Applo Config is being applied.", agent.Log);
            }
        }

        [Fact]
        public void AConfigMissingOnTheServerIsLoggedAndNothingIsPlaced()
        {
            using (var agent = new AgentProcess().Start(fixture.Environment))
            {
                agent.WaitForLog("No config update found");
                Assert.False(File.Exists(Path.Combine(agent.Folder, "ALBEDEX.Cloud.Config")));
                Assert.Null(CloudVer());
            }
        }

        [Fact]
        public void AnAddressOutsideTheDownloadDomainIsRefused()
        {
            WriteSignedConfig(fixture.Served);
            // The plugin's settings come from the service's own config (Mono's settings provider reads MDLCSvc.exe.config).
            using (var agent = new AgentProcess(folder => WriteSignedConfig(Path.Combine(folder, "MDLCSvc.exe.config"),
                @"<setting name=""CloudAddress"" serializeAs=""String""><value>https://telemetry.example/mdlc/{0}/ALBEDEX.Cloud.Config</value></setting>"))
                .Start(fixture.Environment))
            {
                agent.WaitForLog("It is not a trusted domain");
                Assert.False(File.Exists(Path.Combine(agent.Folder, "ALBEDEX.Cloud.Config")));
                Assert.DoesNotContain("/mdlc/", Text(fixture.Events)); // the server that address names was not asked
            }
        }
    }
}
