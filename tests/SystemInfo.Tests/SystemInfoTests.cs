/*
 * Checks the agent's SystemInfo plugin through AlbedexSystemInfoService on machines described by
 * Machine.Write. RunningAgent clears the plugin's sysinfo.dat cache and marks setup complete in
 * the registry. On each Start it stops its earlier agent, writes a new machine.xml, starts
 * MDLCSvc.exe on it and returns once the log says the agent started. OperationTests share one such
 * agent on the default machine and check each operation's result. RuleTests build a RunningAgent
 * per case to vary the maker, service tag, disks, OOBE registry value or cache age.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using ALBEDEX.Plugin.Interface;
using Microsoft.Win32;
using Torritix.Tribbles.Plugins.SystemInfo;
using Tests.Shared;
using Torritix.Tribbles.Plugins.SystemInfo.Repository.Storage;
using Xunit;

namespace SystemInfo.Tests
{
    /// <summary>MDLCSvc.exe started on a machine description of the test's; the plugin's cache starts empty.</summary>
    public sealed class RunningAgent : IDisposable
    {
        /// <summary>The plugin's cache: &lt;ProgramData&gt;\Torritix\&lt;service&gt;\SystemInfo\sysinfo.dat.</summary>
        internal static readonly string SysInfoFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "Torritix", "Torritix Help & Support", "SystemInfo", "sysinfo.dat");

        /// <summary>
        /// Holds only this instance's machine.xml. A new Guid per instance keeps successive
        /// RunningAgents apart, and Dispose deletes the folder.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "SystemInfoTests" + Guid.NewGuid().ToString("N"));
        private AgentProcess agent;

        public RunningAgent()
        {
            Directory.CreateDirectory(folder);
            // Without this, the agent could answer from values an earlier test cached, since the
            // cache test below shows a cached summary winning over a changed machine file.
            File.Delete(SysInfoFile);
            // With setup not complete the agent ends before starting plugins, as ServiceTests
            // checks, so it is marked complete here.
            AgentProcess.SetOobe(true);
        }

        /// <summary>
        /// False until the first Start; OperationTests use it to start the shared agent only once.
        /// </summary>
        internal bool Started => agent != null;

        internal RunningAgent Start(string manufacturer = "Torritix Inc.", string model = "Lumen 7490", string serviceTag = "7XK2M4T", params Disk[] disks)
        {
            // Stops and deletes the previous agent first, since agents listen on the same fixed
            // ports. The cache file is kept, which is how the cache test carries data across
            // restarts.
            agent?.Dispose();
            string machine = Machine.Write(folder, manufacturer, model, serviceTag, disks);
            // This entry overrides the WMI_MACHINE_FILE that AgentProcess first sets to the stubs
            // file.
            agent = new AgentProcess().Start(new Dictionary<string, string> { { Machine.FileVariable, machine } });
            agent.WaitForLog("Agent started with");
            return this;
        }

        public void Dispose()
        {
            agent?.Dispose();
            Directory.Delete(folder, true);
        }
    }

    /// <summary>Each operation of the SystemInfo capability through the 011 proxy, on the machine of Machine.Write.</summary>
    public class OperationTests : IClassFixture<RunningAgent>
    {
        private readonly AlbedexSystemInfoService service = new AlbedexSystemInfoService();

        public OperationTests(RunningAgent agent)
        {
            // xUnit builds a new OperationTests for each test but one RunningAgent for the class.
            // Only the first test therefore starts the agent, and the rest reuse it on the default
            // machine.
            if (!agent.Started)
            {
                agent.Start();
            }
        }

        [Fact]
        public void GetSummary()
        {
            SummaryInfo s = service.GetSummary();
            Assert.Equal("DESKTOP-T1", s.ComputerName);
            Assert.Equal("7XK2M4T", s.ServiceTag);
            // 7XK2M4T read as base 36 is 7·36^6 + 33·36^5 + 20·36^4 + 2·36^3 + 22·36^2 + 4·36 + 29
            // = 17266574477, written in groups of three digits from the left: 172-665-744-77.
            Assert.Equal("172-665-744-77", s.ExpressServiceTag);
            Assert.Equal("Lumen 7490", s.SystemModel);
            Assert.Equal(FormFactor.Convertible, s.FormFactor);
            Assert.Equal(31, s.ChassisType);
            Assert.Equal(14, s.ScreenSize);
            Assert.True(s.Has3DCamera);
            Assert.Equal(new[] { "Germany", "Germany" }, new[] { s.Region, s.CurrentUserRegion });
            Assert.Equal(94, s.GeoID);
            Assert.Equal(new[] { "00330-80000-00000-AA512", "10.0.19045", "0407", "1031", "de-DE,en-US" },
                new[] { s.SerialNumber, s.OSVersion, s.Locale, s.OSLanguage, s.MUILanguage });
            Assert.Equal("Intel(R) Core(TM) i7-8650U CPU @ 1.90GHz", s.CPUName);
            Assert.Equal(s.CPUName, s.CpuInformation.Single().Name);
            // 8 GiB plus 4 GiB from the two Win32_PhysicalMemory rows.
            Assert.Equal(12, s.RamSize);
            Assert.Equal(12, s.TotalSystemMemory);
            // The byte Size of disk 0, the default disk holding C:, as a string.
            Assert.Equal("512110190592", s.DiskSize);
            Assert.Equal(212464201728, s.FreeDiskSpaceOfC);
            // From the disk that the partition link names for C:, here disk 0.
            Assert.Equal("SSD", s.MediaTypeOfC);
            Assert.Equal(new[] { "0A1B", "1.4.2" }, new[] { s.BiosID, s.BiosVersion });
        }

        [Fact]
        public void GetLob()
        {
            Assert.Equal("Lumen 7490", service.GetLob());
        }

        [Fact]
        public void GetOSInfo()
        {
            OSInfo os = service.GetOSInfo();
            // ServicePackVersion is expected as major 1 and minor 0 joined by a dot.
            Assert.Equal(new[] { "Microsoft Windows 10 Pro", "10.0.19045", "19045", "64-bit", "1.0", "00330-80000-00000-AA512", "0407", "1031", "de-DE,en-US" },
                new[] { os.Name, os.Version, os.BuildNumber, os.Architecture, os.ServicePackVersion, os.SerialNumber, os.Locale, os.OSLanguage, os.MUILanguage });
            Assert.Equal(new DateTime(2014, 1, 1), os.OOBECompleteDate); // no OOBE stats in the registry
        }

        [Fact]
        public void GetCpuInfo()
        {
            CpuInfo cpu = service.GetCpuInfo();
            Assert.Equal(new object[] { "Intel(R) Core(TM) i7-8650U CPU @ 1.90GHz", "GenuineIntel", "64", 2112, 4, 1024, 8192 },
                new object[] { cpu.Name, cpu.Manufacturer, cpu.Platform, cpu.ClockSpeed, cpu.CoreNumber, cpu.L2CacheSize, cpu.L3CacheSize });
        }

        [Fact]
        public void GetBiosInfo()
        {
            BiosInfo bios = service.GetBiosInfo();
            // ReleaseDate is expected as the first eight characters of the WMI datetime, and
            // SMBiosVersion as major 3 and minor 1 joined by a dot.
            Assert.Equal(new[] { "Torritix Inc.", "20180412", "1.4.2", "3.1", "0A1B" },
                new[] { bios.Manufacturer, bios.ReleaseDate, bios.Version, bios.SMBiosVersion, bios.BiosID });
        }

        [Fact]
        public void GetStorageInfo()
        {
            var disks = service.GetStorageInfo();
            // Capacity keeps the raw byte count, while PhysicalCapacityInGB is the decimal figure:
            // 512110190592 gives 512 and 1000204886016 gives 1000.
            Assert.Equal(new object[] { "SAMSUNG MZVLB512HAJQ-000L7", "S3W8NX0M301234", 512110190592L, 512, "SSD", "NVME", 0L },
                new object[] { disks[0].Model, disks[0].SerialNumber, disks[0].Capacity, disks[0].PhysicalCapacityInGB, disks[0].MediaType, disks[0].BusType, disks[0].SpindleSpeed });
            // No disk maker is written into the machine file, so Seagate must come from the model
            // string ST1000LM035-1RK172.
            Assert.Equal(new object[] { "Seagate", 1000, "HDD", "SATA", 5400L },
                new object[] { disks[1].Manufacturer, disks[1].PhysicalCapacityInGB, disks[1].MediaType, disks[1].BusType, disks[1].SpindleSpeed });
            PartitionInfo c = disks[0].PartitionList.Single();
            // Used is C:'s Size minus its FreeSpace: 510770802688 − 212464201728 = 298306600960.
            Assert.Equal(new object[] { "C:", "NTFS", 212464201728L, 298306600960L }, new object[] { c.Drive, c.Format, c.Free, c.Used });
        }

        [Fact]
        public void GetNetworkInfo()
        {
            var nics = service.GetNetworkInfo();
            Assert.Equal(new[] { "Intel(R) Ethernet Connection I219-LM", "Intel(R) Dual Band Wireless-AC 8265" }, nics.Select(n => n.InterfaceName));
            // The expected Connected values match each adapter's Installed, and CurrentConnected
            // matches its NetEnabled: the wired adapter is installed but not enabled.
            Assert.Equal(new[] { true, true, false, true }, new[] { nics[0].Connected, nics[1].Connected, nics[0].CurrentConnected, nics[1].CurrentConnected });
            Assert.Equal("Ethernet 802.3", nics[1].InterfaceType);
        }

        [Fact]
        public void GetGraphicsInfo()
        {
            GraphicsInfo g = service.GetGraphicsInfo().Single();
            // Resolution is expected as the horizontal and vertical values joined by " x ".
            Assert.Equal(new object[] { "Intel(R) UHD Graphics 620", "Intel Corporation", 1073741824L, 32, "1920 x 1080" },
                new object[] { g.Model, g.Manufacturer, g.MemorySize, g.ColorDepth, g.Resolution });
        }

        [Fact]
        public void GetRamInfo()
        {
            PhysicalRamInfo ram = service.GetRamInfo();
            Assert.Equal(12, ram.TotalPhysicalCapacityInGb);
            Assert.Equal(new[] { "BANK 0:Samsung:8589934592:2400", "BANK 2:SK Hynix:4294967296:2133" },
                ram.RamList.Select(r => $"{r.BankNumber}:{r.Manufacturer}:{r.Capacity}:{r.Speed}"));
        }
    }

    /// <summary>The rules the operations rest on; each case starts the agent on a machine of its own.</summary>
    public class RuleTests
    {
        private readonly AlbedexSystemInfoService service = new AlbedexSystemInfoService();

        [Theory]
        [InlineData("Torritix Inc.", "Lumen xps 15 9570", "XPS")]   // a LOBRange key anywhere in the upper-cased model, spaces removed
        [InlineData("Alienware", "Area-51m R2", "ALIENWARE")]       // the maker, not the model, decides
        public void LobComesFromLobRange(string manufacturer, string model, string lob)
        {
            // A new RunningAgent per case gives it its own cache and machine; disposing it stops
            // the agent and deletes the folder.
            using (new RunningAgent().Start(manufacturer, model))
            {
                Assert.Equal(lob, service.GetLob());
            }
        }

        [Theory]
        [InlineData("4pg3q9z", "102-458-316-23")]  // base 36, any case
        [InlineData("7XK-2M4", "---")]             // not base 36: no number, and the rest of the summary still comes
        public void ExpressServiceCodeIsTheServiceTagInBase36(string serviceTag, string express)
        {
            // For 4pg3q9z the digits 4, 25, 16, 3, 26, 9, 35 give 10245831623, grouped as
            // 102-458-316-23. The hyphen in 7XK-2M4 is not a base-36 digit.
            using (new RunningAgent().Start(serviceTag: serviceTag))
            {
                SummaryInfo s = service.GetSummary();
                Assert.Equal(express, s.ExpressServiceTag);
                Assert.Equal("Lumen 7490", s.SystemModel);
            }
        }

        [Fact]
        public void DiskMakerComesFromTheModelAndUnspecifiedMediaFromTheSpindle()
        {
            // No disk is marked HoldsC, so C: is on the first disk, the HGST one.
            using (new RunningAgent().Start(disks: new[]
            {
                new Disk { Model = "HGST HTS721010A9E630", BusType = 11, MediaType = 0, Spindle = 7200 },
                new Disk { Model = "SP2504C", BusType = 11, MediaType = 0, Spindle = 0 },
                new Disk { Model = "KINGSTON SA400S37", BusType = 7, MediaType = 0 },
                new Disk { Model = "WDC WD10SPZX-21Z10T0", Size = 2000398934016 },
                new Disk { Model = "ADATA SU800", BusType = 11, MediaType = 4 },
            }))
            {
                var disks = service.GetStorageInfo();
                // MediaType 0 with spindle 7200 is expected as HDD. The WDC disk has no BusType
                // and so no MSFT_PhysicalDisk row, and its MediaType is expected empty.
                Assert.Equal(new[] { "HITACHI:HDD", "Samsung:Others", "Unknown:Unspecified", "Western Digital:", "Unknown:SSD" },
                    disks.Select(d => d.Manufacturer + ":" + d.MediaType));
                // 2000398934016 bytes / 10^9 = 2000.4, expected as 2000.
                Assert.Equal(2000, disks[3].PhysicalCapacityInGB);
                Assert.Equal("HDD", service.GetSummary().MediaTypeOfC); // the first disk holding C:
            }
        }

        [Fact]
        public void EachDiskHasOnlyItsOwnPartitions()
        {
            // The second disk is marked HoldsC, so Machine.Write links C: to Disk #1; its serial
            // is a fresh Guid prefix.
            using (new RunningAgent().Start(disks: new[] { Machine.DefaultDisks[0], new Disk { Model = "ST1000LM035-1RK172", BusType = 11, MediaType = 3, HoldsC = true } }))
            {
                var disks = service.GetStorageInfo();
                Assert.Empty(disks[0].PartitionList);
                Assert.Equal("C:", disks[1].PartitionList.Single().Drive);
                // The disk's FreeSpace is expected to equal that of its one partition.
                Assert.Equal(212464201728L, disks[1].FreeSpace);
                Assert.Equal("HDD", service.GetSummary().MediaTypeOfC);
            }
        }

        [Fact]
        public void OobeDateIsTheEndTimeStampOfTheOobeStats()
        {
            using (RegistryKey stats = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\OOBE\Stats"))
            {
                try
                {
                    stats.SetValue("EndTimeStamp", new byte[] { 0xE3, 0x07, 5, 0, 4, 0, 9, 0, 14, 0, 30, 0, 15, 0, 0, 0 }); // a SYSTEMTIME
                    // Flushed so the value reaches the registry store that the agent process,
                    // inheriting MONO_REGISTRY_PATH, reads at start.
                    stats.Flush();
                    using (new RunningAgent().Start())
                    {
                        Assert.Equal(new DateTime(2019, 5, 9, 14, 30, 0), service.GetOSInfo().OOBECompleteDate);
                        Assert.Equal(new DateTime(2019, 5, 9, 14, 30, 0), service.GetSummary().OOBECompleteDate);
                    }
                }
                finally
                {
                    // Removed in finally, even when an assertion fails, so later agents fall back
                    // to the 2014-01-01 date that GetOSInfo expects. Passing false means no error
                    // if the value is already gone.
                    stats.DeleteValue("EndTimeStamp", false);
                    stats.Flush();
                }
            }
        }

        [Fact]
        public void TheCacheInSysinfoDatIsUsedUntilItIsOlderThanThreeDays()
        {
            // One RunningAgent across three starts, so sysinfo.dat survives each restart while the
            // machine file changes.
            using (var agent = new RunningAgent())
            {
                string file = RunningAgent.SysInfoFile;
                agent.Start(serviceTag: "OLDTAG1");
                // Read returns null until the file parses, and the ?. turns that into a false
                // condition.
                WaitFor(() => Read(file)?.ServiceTag == "OLDTAG1");   // the background refresh wrote it

                agent.Start(model: "Lumen 9999", serviceTag: "NEWTAG2");        // the next start reads it
                // The machine file now says NEWTAG2 and Lumen 9999, yet the old values are
                // expected.
                SummaryInfo cached = service.GetSummary();
                Assert.Equal(new[] { "OLDTAG1", "Lumen 7490" }, new[] { cached.ServiceTag, cached.SystemModel });

                SystemInfoStorageEvent cache = Read(file);
                // 3.1 days back is past the three-day limit named in the test, so the next start
                // must refresh.
                cache.LastRefreshDateOfCache = DateTime.Now.AddDays(-3.1);
                Write(file, cache);
                agent.Start(model: "Lumen 9999", serviceTag: "NEWTAG2");        // expired: refreshed from WMI at start
                WaitFor(() => Read(file)?.ServiceTag == "NEWTAG2");
                Assert.Equal("Lumen 9999", Read(file).SystemModel);
                // A new service instance reads the refreshed value through the agent.
                Assert.Equal("NEWTAG2", new AlbedexSystemInfoService().GetSummary().ServiceTag);
            }
        }

        private static void WaitFor(Func<bool> condition)
        {
            // Gives up after 300 polls of 100 ms, about 30 s, without failing; the assertions that
            // follow then report the miss.
            for (int i = 0; i < 300 && !condition(); i++)
            {
                Thread.Sleep(100);
            }
        }

        private static SystemInfoStorageEvent Read(string file)
        {
            try
            {
                using (FileStream stream = File.OpenRead(file))
                {
                    return (SystemInfoStorageEvent)new DataContractSerializer(typeof(SystemInfoStorageEvent)).ReadObject(stream);
                }
            }
            catch (Exception)
            {
                return null; // not yet written, or being written
            }
        }

        private static void Write(string file, SystemInfoStorageEvent cache)
        {
            // File.Create truncates the old cache, so no bytes of the earlier document are left
            // after the new one.
            using (FileStream stream = File.Create(file))
            {
                new DataContractSerializer(typeof(SystemInfoStorageEvent)).WriteObject(stream, cache);
            }
        }
    }
}
