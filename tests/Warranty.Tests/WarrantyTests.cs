/*
 * Each test starts an agent process with the registration registry key cleared, calls the warranty
 * service client, and checks the answers against registry values and files the test writes under
 * the agent's folder. StartAgent must come first: it resets the registry, starts the agent and
 * waits for its startup log line before any service call. Each agent is disposed by its using
 * block.
 */
using System;
using System.Diagnostics;
using System.IO;
using ALBEDEX.Plugin.Interface;
using Microsoft.Win32;
using Tests.Shared;
using Xunit;

namespace Warranty.Tests
{
    // On Mono SpecialFolder.Windows, ProgramFiles and ProgramFilesX86 are "", so the plugin looks for the registration
    // tool's files relative to the service's working folder (the agent's folder), with the separators the code writes:
    // folders where it uses Path.DirectorySeparatorChar; where it writes "\", one file whose name holds the '\'
    // (MONO_IOMAP maps no '\' in File.Exists of a relative path).
    public class WarrantyTests
    {
        const string RegistrationKey = @"SOFTWARE\Torritix\Torritix Product Registration\Registration";
        const string ProfileFile = "AppData/Local/Aviata/PowerRegister/Torritix/DEL1.aus";
        const string ProdReg = @"Torritix Product Registration\prodreg.exe";
        const string Complete = "<resources><resource key=\"regstatus\">complete</resource></resources>";

        /// <summary>
        /// DeleteSubKeyTree with false does not throw when the key is absent, so each test starts
        /// with no registered date. A null argument leaves the key absent. Waiting for the log line
        /// keeps service calls from racing the agent's start.
        /// </summary>
        static AgentProcess StartAgent(string registeredDate = null)
        {
            Registry.LocalMachine.DeleteSubKeyTree(RegistrationKey, false);
            if (registeredDate != null)
            {
                using (var key = Registry.LocalMachine.CreateSubKey(RegistrationKey))
                {
                    key.SetValue("registeredDate", registeredDate);
                }
            }
            AgentProcess.SetOobe(true);
            var agent = new AgentProcess().Start();
            agent.WaitForLog("Agent started with");
            return agent;
        }

        /// <summary>
        /// Missing folders along the relative path are created first, because File.WriteAllText
        /// throws when the target folder does not exist.
        /// </summary>
        static void Write(AgentProcess agent, string file, string text)
        {
            string path = Path.Combine(agent.Folder, file);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        // The test runs under MONO_IOMAP=all too, whose file calls would make the '\' a folder: mv keeps the name as is.
        static void WriteNamed(AgentProcess agent, string name, string text)
        {
            // The staged file's name has no '\', so it is written normally and then renamed. The
            // quotes keep a name with spaces as one mv argument, and WaitForExit makes sure the
            // file exists before the test checks for it.
            string staged = Path.Combine(agent.Folder, "staged.tmp");
            File.WriteAllText(staged, text);
            Process.Start("mv", "'" + staged + "' '" + Path.Combine(agent.Folder, name) + "'").WaitForExit();
        }

        [Fact]
        public void ClientLanguage_set_by_one_client_is_read_by_the_next()
        {
            using (StartAgent())
            {
                // A fresh client sees null before any client sets the value. Reading "de" back
                // through a new instance shows the value is kept by the agent, not by the client
                // object.
                Assert.Null(new WarrantyService().ClientLanguage);
                new WarrantyService().ClientLanguage = "de";
                Assert.Equal("de", new WarrantyService().ClientLanguage);
            }
        }

        [Fact]
        public void IsUserRegistered_reads_the_registration_tools_status_file()
        {
            using (var agent = StartAgent())
            {
                var service = new WarrantyService();
                // False while no status file exists, true once it says complete, and false again
                // when the word is replaced, so only complete counts.
                Assert.False(service.IsUserRegistered("7XK2M4T", "jane").Result);
                Write(agent, ProfileFile, Complete);
                Assert.True(service.IsUserRegistered("7XK2M4T", "jane").Result);
                Write(agent, ProfileFile, Complete.Replace("complete", "pending"));
                Assert.False(service.IsUserRegistered("7XK2M4T", "jane").Result);
            }
        }

        [Fact]
        public void GetRegistrationInfo_takes_the_registered_date_from_the_registry_first()
        {
            using (StartAgent(registeredDate: "2021-03-04"))
            {
                // The registry date alone makes IsRegistered true, with no status file written.
                var info = new WarrantyService().GetRegistrationInfo("7XK2M4T", "jane").Result;
                Assert.True(info.IsRegistered);
                Assert.Equal("2021-03-04", info.RegisteredDate);
            }
        }

        [Fact]
        public void GetRegistrationInfo_without_a_registered_date_falls_back_to_the_status_file()
        {
            using (var agent = StartAgent())
            {
                var service = new WarrantyService();
                var info = service.GetRegistrationInfo("7XK2M4T", "jane").Result;
                // Without a registry date, RegisteredDate stays an empty string both before and
                // after the status file appears. Only IsRegistered follows the file.
                Assert.False(info.IsRegistered);
                Assert.Equal("", info.RegisteredDate);

                Write(agent, ProfileFile, Complete);
                info = service.GetRegistrationInfo("7XK2M4T", "jane").Result;
                Assert.True(info.IsRegistered);
                Assert.Equal("", info.RegisteredDate);
            }
        }

        [Fact]
        public void IsKickStartApplicationInstalled_looks_for_prodreg_under_program_files()
        {
            using (var agent = StartAgent())
            {
                var service = new WarrantyService();
                Assert.False(service.IsKickStartApplicationInstalled());
                // WriteNamed creates one file whose name contains the '\', matching the path the
                // plugin checks.
                WriteNamed(agent, ProdReg, "");
                Assert.True(service.IsKickStartApplicationInstalled());
            }
        }

        [Fact]
        public void GetWarranties_is_empty_because_the_hidden_web_service_settings_are_not_decrypted()
        {
            using (var agent = StartAgent())
            {
                // The test waits for both log messages to confirm why the call returned null.
                Assert.Null(new WarrantyService().GetWarranties("7XK2M4T").Result);
                agent.WaitForLog("Failed to decrypt the configured warranty web service url or app key!");
                agent.WaitForLog("The host of Warranty Web service is missing.");
            }
        }
    }
}
