/*
 * Runs MDLCSvc.exe on a fresh copy of the build output for each test and checks its startup paths.
 * The registry ImageState value, set through SetOobe, decides between two outcomes. Either the
 * RunDLC task file is created and the agent ends, or the task file is deleted and plugins start.
 * The config files beside the exe decide whether a default config is restored or a signed cloud
 * config is applied. The tests share the registry, the task file and the agent log, so each one
 * sets the state it needs first.
 */
using System;
using System.IO;
using ALBEDEX.Plugin.Interface;
using MDLC.Tools.XmlSigning.Verify;
using Tests.Shared;
using Xunit;

namespace Service.Tests
{
    public class ServiceTests
    {
        static readonly string RunDlcTask = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Torritix", "Torritix Help & Support", "Tasks", "RunDLC.task");

        /// <summary>
        /// Asserts the text is present before returning its index. Without this, a missing line
        /// would return -1 and compare as earlier than any found line.
        /// </summary>
        static int Position(string log, string text)
        {
            int at = log.IndexOf(text, StringComparison.Ordinal);
            Assert.True(at >= 0, "log lacks: " + text);
            return at;
        }

        [Fact]
        public void Before_setup_completes_the_RunDLC_task_is_created_and_the_program_ends()
        {
            AgentProcess.SetOobe(false);
            // Removed first so the assertion below shows that this run created it.
            if (File.Exists(RunDlcTask)) File.Delete(RunDlcTask);
            using (var agent = new AgentProcess().Start())
            {
                Assert.True(agent.WaitForExit(60));
                Assert.Contains("Oobe is not completed", agent.Log);
                Assert.DoesNotContain("Starting agent", agent.Log);
                Assert.True(File.Exists(RunDlcTask));
            }
        }

        [Fact]
        public void After_setup_the_task_is_deleted_and_plugins_start_in_dependency_order_and_stop_in_reverse()
        {
            AgentProcess.SetOobe(true);
            Directory.CreateDirectory(Path.GetDirectoryName(RunDlcTask));
            // Left in place so the check after startup shows that the agent deleted it.
            File.WriteAllText(RunDlcTask, "left by an earlier start");
            using (var agent = new AgentProcess().Start())
            {
                agent.WaitForLog("Agent started with");
                Assert.False(File.Exists(RunDlcTask));
                // The service tag comes from the stubs machine file that AgentProcess points the
                // agent at by default.
                Assert.Equal("7XK2M4T", new AlbedexSystemInfoService().GetSummary().ServiceTag);

                // Stopped before the log is read, since the Stopped plugin lines are only written
                // during shutdown.
                agent.Stop();
                string log = agent.Log;
                // The expected start order is SystemInfo, then AppTelemetry, then HeartBeatPlugin;
                // the stop checks below expect the reverse.
                Assert.True(Position(log, "Started plugin Torritix.Tribbles.Plugins.SystemInfo") < Position(log, "Started plugin Torritix.Tribbles.Plugins.AppTelemetry"));
                Assert.True(Position(log, "Started plugin Torritix.Tribbles.Plugins.AppTelemetry") < Position(log, "Started plugin Torritix.Foundation.Services.Features.HeartBeatPlugin"));
                Assert.True(Position(log, "Stopped plugin Torritix.Foundation.Services.Features.HeartBeatPlugin") < Position(log, "Stopped plugin Torritix.Tribbles.Plugins.AppTelemetry"));
                Assert.True(Position(log, "Stopped plugin Torritix.Tribbles.Plugins.AppTelemetry") < Position(log, "Stopped plugin Torritix.Tribbles.Plugins.SystemInfo"));
            }
        }

        [Fact]
        public void Without_a_verified_config_the_default_config_is_restored_beside_the_exe()
        {
            // With setup not completed the agent ends after its startup steps, so WaitForExit
            // bounds the test.
            AgentProcess.SetOobe(false);
            using (var agent = new AgentProcess(folder =>
            {
                File.WriteAllText(Path.Combine(folder, "ALBEDEX.Cloud.Config"), "<configuration />");
                File.WriteAllText(Path.Combine(folder, "MDLCSvc.exe.config"), "<configuration />");
            }).Start())
            {
                Assert.True(agent.WaitForExit(60));
                Assert.Contains("Default Config:" + Path.Combine(agent.Folder, "MDLCSvc.exe.config"), agent.Log);
                // The restored file must carry a signature that Verifier accepts.
                Assert.True(Verifier.VerifyFile(Path.Combine(agent.Folder, "MDLCSvc.exe.config")));
            }
        }

        [Fact]
        public void A_verified_cloud_config_beside_the_exe_is_applied()
        {
            AgentProcess.SetOobe(false);
            using (var agent = new AgentProcess(folder =>
            {
                string cloud = Path.Combine(folder, "ALBEDEX.Cloud.Config");
                File.WriteAllText(cloud, "<configuration />");
                // Only the cloud config is signed. The copied MDLCSvc.exe.config stays as built,
                // and no default restore may be logged.
                XmlSigner.Program.SignFile(cloud);
            }).Start())
            {
                Assert.True(agent.WaitForExit(60));
                Assert.Contains("Applo Config is being applied.", agent.Log);
                Assert.DoesNotContain("Default Config:", agent.Log);
            }
        }

        [Fact]
        public void A_directory_name_is_cleaned_of_both_path_separators()
        {
            // Backslash and slash both become underscores.
            Assert.Equal("a_b_c", Torritix.Tribbles.Common.FileUtil.CleanDirectoryNameForInvalidChars(@"a\b/c"));
        }
    }
}
