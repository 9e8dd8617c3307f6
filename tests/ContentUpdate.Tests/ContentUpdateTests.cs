/*
 * Runs the content update plugin end to end. A local ContentServer.exe process serves a
 * three-article pt-BR package from a temp folder. The agent starts with a signed config that
 * points at that server and with a pt-BR machine file, and checks on a short interval. Tests wait
 * for agent log lines that mark each stage, then check the installed files, manifests and backups.
 * Some tests call PluginUtils and ContentUpdateRepository directly, without any processes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using ALBEDEX.Plugin.Interface;
using Microsoft.Win32;
using Tests.Shared;
using Torritix.Tribbles.ContentUpdate.Common;
using Torritix.Tribbles.ContentUpdate.Manifest;
using Torritix.Tribbles.Plugins.ContentUpdate;
using Torritix.Tribbles.Plugins.ContentUpdate.Repositories;
using Xunit;

namespace ContentUpdate.Tests
{
    /// <summary>
    /// MDLCSvc.exe on a machine whose UI language is pt-BR, checking every second (a signed test config) the content
    /// server stand-in, which serves the package Win10/pt-BR of three articles. The package's place in the content
    /// repository, the installed manifests and the downloads are removed before and after.
    /// </summary>
    public sealed class ContentUpdateTests : IDisposable
    {
        static readonly string AppData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Torritix", "Torritix Help & Support");
        static readonly string Repo = Path.Combine(AppData, "ContentRepo");
        /// <summary>
        /// The pt-BR folder where the package gets installed; if it is absent, nothing was applied.
        /// </summary>
        static readonly string Installed = Path.Combine(Repo, "Win10", "pt-BR");
        static readonly string Downloads = Path.Combine(AppData, "Downloads");

        readonly string temp = Path.Combine(Path.GetTempPath(), "ContentUpdateTests" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Request lines the server prints, added from its output-reading thread, so every access
        /// locks the list.
        /// </summary>
        readonly List<string> requests = new List<string>();
        Process server;

        /// <summary>
        /// The package files go under content/Win10/pt-BR, the same OS and language layout as the
        /// installed repository.
        /// </summary>
        string Package => Path.Combine(temp, "content", "Win10", "pt-BR");
        string Site => Path.Combine(temp, "site");

        public ContentUpdateTests()
        {
            Clean();
            Directory.CreateDirectory(Package);
            for (int i = 1; i <= 3; i++)
                File.WriteAllText(Path.Combine(Package, $"a{i}.html"), $"artigo {i}");
            // Only the lcid in the shared machine file changes, which gives the agent its pt-BR
            // language.
            File.WriteAllText(Path.Combine(temp, "machine.xml"), File.ReadAllText(Path.Combine(AgentProcess.RepoRoot, "stubs", "System.Management", "machine.xml")).Replace("lcid=\"1033\"", "lcid=\"1046\""));
            using (var key = Registry.LocalMachine.CreateSubKey(@"Software\Torritix\Torritix Help & Support\ContentUpdate"))
                key.DeleteValue("LastCheckTime", false);
        }

        [Fact]
        public void A_cycle_installs_the_packages_of_the_content_server()
        {
            StartServer();
            // An interval of one second brings the first check soon after start.
            using (var agent = StartAgent(1))
            {
                // The installed files are checked only after this status is logged.
                agent.WaitForLog("The update check ended with the status ReadyToLaunch.");
                for (int i = 1; i <= 3; i++)
                    Assert.Equal($"artigo {i}", File.ReadAllText(Path.Combine(Installed, $"a{i}.html")));
                Assert.True(File.Exists(Path.Combine(Repo, "Toplevel.manifest")));
                // Both the top-level manifest and the package's own manifest must have been
                // written.
                Assert.True(File.Exists(Path.Combine(Installed, "-Win10-pt-BR.xml")));
            }
        }

        [Fact]
        public void Downloaded_content_waits_while_the_application_is_logged_in()
        {
            StartServer();
            // An interval of five seconds leaves time to log in before the check runs.
            using (var agent = StartAgent(5))
            {
                // The login is sent only after the plugin has started, so the call can reach it.
                agent.WaitForLog("Started plugin Torritix.Tribbles.Plugins.ContentUpdate.Plugin.");
                var service = new ContentUpdateService();
                service.Login();
                // While logged in, the download finishes but is not applied: the status is
                // Downloaded and a1.html is absent.
                agent.WaitForLog("the update is applied after it logs out.");
                Assert.Equal(UpdatingStatusEnum.Downloaded, service.UpdateStatus);
                Assert.False(File.Exists(Path.Combine(Installed, "a1.html")));

                // Logging out lets the waiting update be applied, and a longer wait is allowed for
                // it.
                service.Logout(false);
                agent.WaitForLog("The update check ended with the status ReadyToLaunch.", 10);
                Assert.Equal(UpdatingStatusEnum.ReadyToLaunch, service.UpdateStatus);
                Assert.Equal("artigo 1", File.ReadAllText(Path.Combine(Installed, "a1.html")));
            }
        }

        [Fact]
        public void A_download_with_a_wrong_checksum_fails_the_run()
        {
            StartServer();
            // Appending bytes to the served zip makes its checksum wrong, so the download is
            // refused and nothing is installed.
            File.AppendAllText(Path.Combine(Site, "Win10", "pt-BR", "-Win10-pt-BR.zip"), "damaged");
            using (var agent = StartAgent(1))
            {
                agent.WaitForLog("The update check ended with the status Failed.");
                Assert.Contains("downloaded is corrupted", agent.Log);
                Assert.False(Directory.Exists(Installed));
            }
        }

        [Fact]
        public void A_failed_apply_restores_the_repository()
        {
            Directory.CreateDirectory(Path.Combine(Package, "sub"));
            File.WriteAllText(Path.Combine(Package, "sub", "b.html"), "artigo b");
            Directory.CreateDirectory(Installed);
            File.WriteAllText(Path.Combine(Installed, "a1.html"), "old");
            // The package has a folder named sub while a file of that name is installed, so the
            // apply fails partway through.
            File.WriteAllText(Path.Combine(Installed, "sub"), "a file where the package has a folder");
            StartServer();
            using (var agent = StartAgent(3))
            {
                agent.WaitForLog("All affected files have been restored.");
                // The rollback brings a1.html back and removes new files such as a3.html. It
                // leaves no .bak backups and no top-level manifest.
                Assert.Equal("old", File.ReadAllText(Path.Combine(Installed, "a1.html")));
                Assert.False(File.Exists(Path.Combine(Installed, "a3.html")));
                Assert.Empty(Directory.GetFiles(Installed, "*.bak"));
                Assert.False(File.Exists(Path.Combine(Repo, "Toplevel.manifest")));
            }
        }

        [Fact]
        public void Nothing_is_fetched_while_the_server_is_under_maintenance()
        {
            StartServer();
            // An empty UnderMaintenance.txt at the site root is enough to mark maintenance.
            File.WriteAllText(Path.Combine(Site, "UnderMaintenance.txt"), "");
            using (var agent = StartAgent(1))
            {
                agent.WaitForLog("The content server is under maintenance.");
                agent.WaitForLog("The update check ended with the status Idle.");
                lock (requests)
                    Assert.All(requests, request => Assert.StartsWith("HEAD /UnderMaintenance.txt 200", request));
                Assert.False(Directory.Exists(Installed));
            }
        }

        [Fact]
        public void Only_entities_that_are_new_or_changed_are_downloaded()
        {
            // a.html is the same in both packages, b.html has a new checksum, and c.html is new.
            var old = new ContentPackage { PackageEntities = { Entity("\\a.html", "A"), Entity("\\b.html", "B") } };
            var changed = new ContentPackage { PackageEntities = { Entity("\\a.html", "A"), Entity("\\b.html", "B2"), Entity("\\c.html", "C") } };

            // The first argument is the new package and the second the installed one, so b and c
            // are returned.
            Assert.Equal(new[] { "\\b.html", "\\c.html" }, PluginUtils.ObtainNewContentEntities(changed, old).Select(entity => entity.Path));
            // With no installed package, every entity counts as new.
            Assert.Equal(3, PluginUtils.ObtainNewContentEntities(changed, null).Count());
        }

        [Fact]
        public void A_file_that_another_reader_holds_open_is_hashed()
        {
            string file = Path.Combine(temp, "a1.html");
            File.WriteAllText(file, "abc");
            using (File.OpenRead(file))
                Assert.Equal("BA7816BF8F01CFEA414140DE5DAE2223B00361A396177A9CB410FF61F20015AD", PluginUtils.GetHashFromFile(file));
        }

        [Fact]
        public void The_whole_package_is_downloaded_when_more_than_80_percent_changed()
        {
            var package = new ContentPackage { Path = "\\p.zip", Size = 1000 };
            var list = new List<ContentEntity>();
            // 800 of a 1000-byte package is 80 percent, not more, so the single entity is listed
            // by itself.
            new ContentUpdateRepository().AddPackageModifiedEntities(list, package, new[] { Entity("\\a", "A", 800) });
            Assert.Equal("\\a", list.Single().Path);

            list.Clear();
            // Adding 50 bytes gives 850, which is above 80 percent, so the package itself takes
            // the place of its entities.
            new ContentUpdateRepository().AddPackageModifiedEntities(list, package, new[] { Entity("\\a", "A", 800), Entity("\\b", "B", 50) });
            Assert.Same(package, list.Single());
        }

        /// <summary>
        /// Size defaults to 1, so the checksum tests stay far below the 80 percent rule.
        /// </summary>
        static ContentEntity Entity(string path, string checksum, long size = 1) =>
            new ContentEntity { Path = path, Checksum = checksum, Size = size };

        void StartServer()
        {
            var psi = new ProcessStartInfo("mono", $"\"{Path.Combine(AgentProcess.RepoRoot, "out", "ContentServer.exe")}\" \"{Path.Combine(temp, "content")}\" \"{Site}\"")
            { UseShellExecute = false, RedirectStandardOutput = true };
            var listening = new ManualResetEventSlim();
            server = Process.Start(psi);
            // A line starting with "Listening" signals that the server is ready. Other lines are
            // recorded as requests, and a null marks the end of output.
            server.OutputDataReceived += (sender, e) =>
            {
                if (e.Data == null) return;
                if (e.Data.StartsWith("Listening")) listening.Set();
                else lock (requests) requests.Add(e.Data);
            };
            // Reading starts after the handler is attached, so no line is missed.
            server.BeginOutputReadLine();
            // Mono gets up to 30 seconds to start the server.
            Assert.True(listening.Wait(30000), "The content server stand-in did not start.");
        }

        /// <summary>The agent with a signed config of the test's: the content server stand-in, checked every interval seconds.</summary>
        AgentProcess StartAgent(int interval)
        {
            AgentProcess.SetOobe(true);
            // The callback gets a folder and writes MDLCSvc.exe.config into it with the interval
            // and server address.
            return new AgentProcess(folder =>
            {
                string config = Path.Combine(folder, "MDLCSvc.exe.config");
                File.WriteAllText(config, $@"<?xml version=""1.0"" encoding=""utf-8""?>
<configuration>
  <configSections>
    <section name=""Signature"" type=""System.Configuration.IgnoreSection, System.Configuration, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a"" />
    <sectionGroup name=""applicationSettings"" type=""System.Configuration.ApplicationSettingsGroup, System, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089"">
      <section name=""Torritix.Tribbles.Plugins.ContentUpdate.Properties.Settings"" type=""System.Configuration.ClientSettingsSection, System, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089"" requirePermission=""false"" />
    </sectionGroup>
  </configSections>
  <applicationSettings>
    <Torritix.Tribbles.Plugins.ContentUpdate.Properties.Settings>
      <setting name=""UpdateCheckInterval"" serializeAs=""String""><value>{interval}</value></setting>
      <setting name=""ContentServerUri"" serializeAs=""String""><value>http://127.0.0.1:29100/</value></setting>
    </Torritix.Tribbles.Plugins.ContentUpdate.Properties.Settings>
  </applicationSettings>
</configuration>");
                // The config is signed after its last change, so the signature covers both
                // settings.
                XmlSigner.Program.SignFile(config);
            }).Start(new Dictionary<string, string> { ["WMI_MACHINE_FILE"] = Path.Combine(temp, "machine.xml") });
        }

        static void Clean()
        {
            // Each folder is deleted only if it exists, since Directory.Delete throws on a missing
            // one.
            foreach (string folder in new[] { Installed, Downloads })
                if (Directory.Exists(folder)) Directory.Delete(folder, true);
            if (File.Exists(Path.Combine(Repo, "Toplevel.manifest"))) File.Delete(Path.Combine(Repo, "Toplevel.manifest"));
        }

        public void Dispose()
        {
            // The server is started only by tests that call StartServer, so it may be null.
            if (server != null && !server.HasExited) server.Kill();
            Clean();
            // The temp folder goes last, after Clean has removed the installed content.
            Directory.Delete(temp, true);
        }
    }
}
