/*
 * Runs UninstallDLC.exe as a child mono process against a per-test folder and the run's registry,
 * then checks its effects. It looks at which Uninstall keys remain, what the msiexec copy logged,
 * and which ProgramData and font files are gone. The constructor builds the folder and clears the
 * Uninstall root, Product adds entries, Run starts the tool and requires exit code 0, and Dispose
 * removes the folder. ProgramData files outlive that folder, so the tests that create them delete
 * them in finally blocks.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace UninstallDLC.Tests
{
    // Runs UninstallDLC.exe under Mono as a user does: the working folder stands for %WINDIR% (Temp, Fonts) and holds
    // the msiexec stand-in; the registry is the run's Mono store; ProgramData is Mono's CommonApplicationData.
    public class UninstallDLCTests : IDisposable
    {
        /// <summary>
        /// This is the registry path the tool scans. It is emptied before each test, so Installed
        /// sees only what the test added.
        /// </summary>
        const string UninstallRoot = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
        /// <summary>
        /// Two codes the tool acts on and one it must leave alone. Dlc1 is registered under an
        /// "InstallShield_" prefix, which Installed still finds by substring.
        /// </summary>
        const string Dlc1 = "{11111111-1111-1111-1111-111111111111}", Dlc2 = "{22222222-2222-2222-2222-222222222222}";
        const string Other = "{33333333-3333-3333-3333-333333333333}";
        /// <summary>
        /// Folder of the test assembly, where UninstallDLC.exe and MsiExec.exe are taken from.
        /// </summary>
        readonly string bin = Path.GetDirectoryName(typeof(UninstallDLCTests).Assembly.Location);
        /// <summary>
        /// A fresh folder for each test, since xUnit creates one instance per test; Dispose deletes
        /// it.
        /// </summary>
        readonly string windir = Path.Combine(Path.GetTempPath(), "uninstalldlc-" + Guid.NewGuid().ToString("N"));

        public UninstallDLCTests()
        {
            Directory.CreateDirectory(Path.Combine(windir, "Temp"));
            Directory.CreateDirectory(Path.Combine(windir, "Fonts"));
            // The tool runs in this folder, and the msiexec.log that MsiLog reads is expected
            // there.
            File.Copy(Path.Combine(bin, "MsiExec.exe"), Path.Combine(windir, "MsiExec.exe"));
            // Deletes every uninstall entry in the registry, whoever wrote it, so each test starts
            // empty.
            using (RegistryKey root = Registry.LocalMachine.CreateSubKey(UninstallRoot))
                foreach (string name in root.GetSubKeyNames())
                    root.DeleteSubKeyTree(name);
        }

        public void Dispose() => Directory.Delete(windir, true);

        /// <summary>
        /// Both DLC entries get the same version, so only the key name and the location tell them
        /// apart in these tests.
        /// </summary>
        static void Product(string keyName, string location)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(UninstallRoot + "\\" + keyName))
            {
                key.SetValue("DisplayVersion", "2.1.0");
                key.SetValue("InstallLocation", location);
            }
        }

        /// <summary>
        /// Case-insensitive substring match on subkey names, so a prefixed key still counts as
        /// installed.
        /// </summary>
        static bool Installed(string code)
        {
            using (RegistryKey root = Registry.LocalMachine.OpenSubKey(UninstallRoot))
                return Array.Exists(root.GetSubKeyNames(), n => n.IndexOf(code, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        void Run(params string[] args)
        {
            // The exe path is quoted because it may hold spaces, but the arguments are joined
            // unquoted, so each must be a single word.
            var psi = new ProcessStartInfo("mono", "\"" + Path.Combine(bin, "UninstallDLC.exe") + "\" " + string.Join(" ", args))
            {
                WorkingDirectory = windir,
                UseShellExecute = false,
            };
            // Lets Mono resolve the Windows-style paths the tool uses, with backslashes and
            // case-insensitive matching.
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process p = Process.Start(psi))
            {
                // A hang fails the test after 60 s instead of blocking the run.
                Assert.True(p.WaitForExit(60000));
                Assert.Equal(0, p.ExitCode);
            }
        }

        /// <summary>
        /// Returns an empty string when msiexec never ran, which the not-installed test asserts.
        /// </summary>
        string MsiLog => File.Exists(Path.Combine(windir, "msiexec.log")) ? File.ReadAllText(Path.Combine(windir, "msiexec.log")) : "";

        [Fact]
        public void Uninstall_without_version_removes_both_products_through_msiexec()
        {
            Product("InstallShield_" + Dlc1, @"C:\Program Files\Torritix\My Torritix Learning Center\");
            Product(Dlc2, @"C:\Program Files (x86)\Torritix\Torritix Help & Support\");
            Product(Other, @"C:\Program Files\Other\");

            // Without a version, /uninstall covers both DLC codes.
            Run("/uninstall");

            // Each log line holds the msiexec arguments and its exit code, compared in lower case.
            Assert.Contains("/x" + Dlc1 + " /qn -> 0", MsiLog.ToLowerInvariant());
            Assert.Contains("/x" + Dlc2 + " /qn -> 0", MsiLog.ToLowerInvariant());
            Assert.False(Installed(Dlc1));
            Assert.False(Installed(Dlc2));
            // The unrelated product must survive.
            Assert.True(Installed(Other));
        }

        [Fact]
        public void Uninstall_of_a_version_that_is_not_installed_starts_no_msiexec()
        {
            Product(Dlc2, @"C:\Program Files (x86)\Torritix\Torritix Help & Support\");

            // 1.0 is the version whose key /delregkey removes (Dlc1's), and that key is not
            // registered here.
            Run("/uninstall", "1.0");

            Assert.Equal("", MsiLog);
            Assert.True(Installed(Dlc2));
            // The tool reports the miss in its debug log under the folder's Temp.
            Assert.Contains("DLC 1.0 not exist on the box.", File.ReadAllText(Path.Combine(windir, "Temp", "DLC_InstallationTool_Debug_log.txt")));
        }

        [Fact]
        public void Delregkey_deletes_only_the_keys_of_that_version()
        {
            Product("InstallShield_" + Dlc1, @"C:\Program Files\Torritix\My Torritix Learning Center\");
            Product(Dlc2, @"C:\Program Files (x86)\Torritix\Torritix Help & Support\");

            // With 1.0, only the prefixed Dlc1 key goes.
            Run("/delregkey", "1.0");

            Assert.False(Installed(Dlc1));
            Assert.True(Installed(Dlc2));
        }

        [Fact]
        public void Delfile_data_and_fonts_delete_the_legacy_files_and_the_fonts()
        {
            // Mono's CommonApplicationData is shared by all runs, unlike windir, so it needs the
            // finally below.
            string programData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            string legacy = Path.Combine(programData, "Torritix", "My Torritix Learning Center");
            string repoFonts = Path.Combine(programData, "Torritix", "Torritix Help & Support", "ContentRepo", "Assets", "Fonts");
            Directory.CreateDirectory(Path.Combine(legacy, "ContentRepo", "Assets"));
            Directory.CreateDirectory(Path.Combine(legacy, "Downloads"));
            File.WriteAllText(Path.Combine(legacy, "CacheData.dat"), "cache");
            // keep.txt is not one of the files the tool deletes and must survive both runs.
            File.WriteAllText(Path.Combine(legacy, "keep.txt"), "not the product's");
            Directory.CreateDirectory(repoFonts);
            File.WriteAllText(Path.Combine(repoFonts, "museoForTorritix_300.otf"), "font");
            File.WriteAllText(Path.Combine(windir, "Fonts", "museoSansForTorritix_700_Italic.otf"), "font");
            File.WriteAllText(Path.Combine(windir, "Fonts", "arial.ttf"), "font");
            try
            {
                // "data" clears ContentRepo, Downloads and CacheData.dat from the legacy folder,
                // but no fonts.
                Run("/delfile", "data");

                Assert.False(Directory.Exists(Path.Combine(legacy, "ContentRepo")));
                Assert.False(Directory.Exists(Path.Combine(legacy, "Downloads")));
                Assert.False(File.Exists(Path.Combine(legacy, "CacheData.dat")));
                Assert.True(File.Exists(Path.Combine(legacy, "keep.txt")));
                Assert.True(File.Exists(Path.Combine(windir, "Fonts", "museoSansForTorritix_700_Italic.otf")));

                // "fonts" removes the product's font from Fonts and the ContentRepo fonts folder,
                // but leaves other fonts.
                Run("/delfile", "fonts");

                Assert.False(File.Exists(Path.Combine(windir, "Fonts", "museoSansForTorritix_700_Italic.otf")));
                Assert.True(File.Exists(Path.Combine(windir, "Fonts", "arial.ttf")));
                Assert.False(Directory.Exists(repoFonts));
            }
            finally
            {
                // Cleans the shared ProgramData folder even when an assertion fails.
                Directory.Delete(legacy, true);
            }
        }

        [Fact]
        public void Delfile_data_gives_up_on_a_file_that_cannot_be_deleted()
        {
            string legacy = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Torritix", "My Torritix Learning Center");
            string cache = Path.Combine(legacy, "CacheData.dat");
            Directory.CreateDirectory(Path.Combine(legacy, "Downloads"));
            File.WriteAllText(cache, "cache");
            Chattr("+i", cache); // immutable: not even root may delete it
            try
            {
                Run("/delfile", "data");

                // The tool still exits 0 (Run checks this) and removes Downloads even though it
                // could not delete the cache file.
                Assert.True(File.Exists(cache));
                Assert.False(Directory.Exists(Path.Combine(legacy, "Downloads")));
            }
            finally
            {
                // The flag must be cleared before the folder can be deleted.
                Chattr("-i", cache);
                Directory.Delete(legacy, true);
            }
        }

        /// <summary>
        /// Runs chattr on the path and requires exit code 0; setting +i needs the rights to change
        /// that flag, so without them the test fails here.
        /// </summary>
        static void Chattr(string flag, string path)
        {
            using (Process p = Process.Start("chattr", flag + " \"" + path + "\""))
            {
                p.WaitForExit();
                Assert.Equal(0, p.ExitCode);
            }
        }
    }
}
