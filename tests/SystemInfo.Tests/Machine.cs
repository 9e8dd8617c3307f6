using System;
using System.IO;
using System.Linq;
using System.Security;

namespace SystemInfo.Tests
{
    /// <summary>A physical disk: Win32_DiskDrive, plus an MSFT_PhysicalDisk row when busType is given. C: is on the
    /// disk marked HoldsC, else on the first.</summary>
    internal sealed class Disk
    {
        /// <summary>
        /// Serial defaults to the first 8 hex digits of a new Guid, so disks built without one
        /// still get distinct serials.
        /// </summary>
        internal string Model, Serial = Guid.NewGuid().ToString("N").Substring(0, 8);
        /// <summary>
        /// 512110190592 bytes; the tests expect it as 512 decimal GB (512110190592 / 10^9 = 512.1).
        /// </summary>
        internal long Size = 512110190592;
        /// <summary>
        /// A null field is written as no element at all. A disk with no BusType gets no
        /// MSFT_PhysicalDisk row, so its MediaType and Spindle are not written either.
        /// </summary>
        internal int? BusType, MediaType, Spindle;
        internal bool HoldsC;
    }

    /// <summary>Writes the machine description that the WMI and kernel32 stand-ins answer from (stubs/System.Management).</summary>
    internal static class Machine
    {
        internal const string FileVariable = "WMI_MACHINE_FILE";

        /// <summary>
        /// Used whenever Write gets no disks. The tests expect the first as a 512 GB SSD on NVME
        /// holding C:, and the second as a 1000 GB HDD on SATA at 5400. These instances are static,
        /// so a test that reuses one gets the same serial.
        /// </summary>
        internal static readonly Disk[] DefaultDisks =
        {
            new Disk { Model = "SAMSUNG MZVLB512HAJQ-000L7", Serial = "S3W8NX0M301234", BusType = 17, MediaType = 4, Spindle = 0 },
            new Disk { Model = "ST1000LM035-1RK172", Serial = "WL1A2B3C", Size = 1000204886016, BusType = 11, MediaType = 3, Spindle = 5400 },
        };

        internal static string Write(string dir, string manufacturer = "Torritix Inc.", string model = "Lumen 7490",
            string serviceTag = "7XK2M4T", params Disk[] disks)
        {
            // An empty params array, which is what callers get when they pass no disks, falls back
            // to the two default disks.
            disks = disks.Length == 0 ? DefaultDisks : disks;
            // Escapes XML-special characters in free-text values such as the model, maker and
            // service tag.
            Func<string, string> x = SecurityElement.Escape;
            // FindIndex gives -1 when no disk is marked, and Math.Max lifts that to 0, so C: is on
            // the first disk. With HoldsC on the second disk, c is 1 and the link names Disk #1.
            int c = Math.Max(0, Array.FindIndex(disks, d => d.HoldsC));
            // Index is the array position, the same number the partition link uses, so the order
            // of disks decides which one holds C:.
            string drives = string.Concat(disks.Select((d, i) => $@"<instance><Index type=""uint32"">{i}</Index><Model>{x(d.Model)}</Model><SerialNumber>{d.Serial}</SerialNumber><Size type=""uint64"">{d.Size}</Size></instance>"));
            // MediaType and SpindleSpeed are left out when null, so 0 and absent stay distinct.
            // RuleTests expects MediaType 0 with Spindle 0 as Others, but with no Spindle as
            // Unspecified.
            string physical = string.Concat(disks.Where(d => d.BusType != null).Select(d =>
                $@"<instance><SerialNumber>{d.Serial}</SerialNumber><BusType type=""uint16"">{d.BusType}</BusType>" +
                (d.MediaType == null ? "" : $@"<MediaType type=""uint16"">{d.MediaType}</MediaType>") +
                (d.Spindle == null ? "" : $@"<SpindleSpeed type=""uint32"">{d.Spindle}</SpindleSpeed>") + "</instance>"));
            string path = Path.Combine(dir, "machine.xml");
            // The C: sizes are fixed and not derived from any disk's Size: 510770802688 minus the
            // free 212464201728 gives the 298306600960 the tests expect as Used. The two memory
            // modules of 8589934592 and 4294967296 bytes add up to 12884901888, which is 12 GiB.
            File.WriteAllText(path, $@"<machine>
  <user geoId=""94"" lcid=""1031"" />
  <geo id=""94"" friendlyName=""Germany"" />
  <namespace name=""root\cimv2"">
    <class name=""Win32_ComputerSystem""><instance><Name>DESKTOP-T1</Name><Manufacturer>{x(manufacturer)}</Manufacturer><Model>{x(model)}</Model>
      <PCSystemType type=""uint16"">2</PCSystemType><PCSystemTypeEx type=""uint16"">8</PCSystemTypeEx></instance></class>
    <class name=""Win32_OperatingSystem""><instance><Caption>Microsoft Windows 10 Pro</Caption><Version>10.0.19045</Version><BuildNumber>19045</BuildNumber>
      <OSArchitecture>64-bit</OSArchitecture><SerialNumber>00330-80000-00000-AA512</SerialNumber><ServicePackMajorVersion type=""uint16"">1</ServicePackMajorVersion>
      <ServicePackMinorVersion type=""uint16"">0</ServicePackMinorVersion><Locale>0407</Locale><OSLanguage type=""uint32"">1031</OSLanguage>
      <MUILanguages type=""string[]""><item>de-DE</item><item>en-US</item></MUILanguages></instance></class>
    <class name=""Win32_Processor""><instance><Name>Intel(R) Core(TM) i7-8650U CPU @ 1.90GHz</Name><Manufacturer>GenuineIntel</Manufacturer>
      <MaxClockSpeed type=""uint32"">2112</MaxClockSpeed><NumberOfCores type=""uint32"">4</NumberOfCores><L2CacheSize type=""uint32"">1024</L2CacheSize>
      <L3CacheSize type=""uint32"">8192</L3CacheSize><AddressWidth type=""uint16"">64</AddressWidth></instance></class>
    <class name=""Win32_PhysicalMemory"">
      <instance><BankLabel>BANK 0</BankLabel><Capacity type=""uint64"">8589934592</Capacity><Manufacturer>Samsung</Manufacturer><Speed type=""uint32"">2400</Speed></instance>
      <instance><BankLabel>BANK 2</BankLabel><Capacity type=""uint64"">4294967296</Capacity><Manufacturer>SK Hynix</Manufacturer><Speed type=""uint32"">2133</Speed></instance></class>
    <class name=""Win32_BIOS""><instance><Manufacturer>Torritix Inc.</Manufacturer><SerialNumber>{x(serviceTag)}</SerialNumber><SMBIOSBIOSVersion>1.4.2</SMBIOSBIOSVersion>
      <SMBIOSMajorVersion type=""uint16"">3</SMBIOSMajorVersion><SMBIOSMinorVersion type=""uint16"">1</SMBIOSMinorVersion>
      <ReleaseDate type=""datetime"">20180412000000.000000+000</ReleaseDate></instance></class>
    <class name=""Win32_VideoController""><instance><Name>Intel(R) UHD Graphics 620</Name><AdapterCompatibility>Intel Corporation</AdapterCompatibility>
      <AdapterRAM type=""uint32"">1073741824</AdapterRAM><CurrentBitsPerPixel type=""uint32"">32</CurrentBitsPerPixel>
      <CurrentHorizontalResolution type=""uint32"">1920</CurrentHorizontalResolution><CurrentVerticalResolution type=""uint32"">1080</CurrentVerticalResolution></instance></class>
    <class name=""Win32_NetworkAdapter"">
      <instance><Name>Intel(R) Ethernet Connection I219-LM</Name><AdapterType>Ethernet 802.3</AdapterType><Installed type=""boolean"">true</Installed><NetEnabled type=""boolean"">false</NetEnabled></instance>
      <instance><Name>Intel(R) Dual Band Wireless-AC 8265</Name><AdapterType>Ethernet 802.3</AdapterType><Installed type=""boolean"">true</Installed><NetEnabled type=""boolean"">true</NetEnabled></instance></class>
    <class name=""Win32_DiskDrive"">{drives}</class>
    <class name=""Win32_LogicalDisk"">
      <instance><Caption>C:</Caption><FileSystem>NTFS</FileSystem><Size type=""uint64"">510770802688</Size><FreeSpace type=""uint64"">212464201728</FreeSpace></instance></class>
    <class name=""Win32_LogicalDiskToPartition""><instance><Antecedent>\\DESKTOP-T1\root\cimv2:Win32_DiskPartition.DeviceID=""Disk #{c}, Partition #1""</Antecedent>
      <Dependent>\\DESKTOP-T1\root\cimv2:Win32_LogicalDisk.DeviceID=""C:""</Dependent></instance></class>
    <class name=""Win32_SystemEnclosure""><instance><ChassisTypes type=""uint16[]""><item>31</item></ChassisTypes></instance></class>
    <class name=""Win32_ComputerSystemProduct""><instance><IdentifyingNumber>{x(serviceTag)}</IdentifyingNumber></instance></class>
    <class name=""Win32_PnPEntity""><instance><Service>usbvideo</Service><DeviceID>USB\VID_8086&amp;PID_0A66&amp;MI_00\6&amp;1</DeviceID></instance></class>
  </namespace>
  <namespace name=""root\wmi"">
    <class name=""WmiMonitorBasicDisplayParams""><instance><MaxHorizontalImageSize type=""uint8"">31</MaxHorizontalImageSize><MaxVerticalImageSize type=""uint8"">17</MaxVerticalImageSize></instance></class>
    <class name=""MSSMBios_RawSMBiosTables""><instance><Size type=""uint32"">26</Size>
      <!-- type 0 (BIOS), type 0xD0 (OEM: the BIOS id 0x0A1B at offsets 8-9), end of table -->
      <SMBiosData type=""uint8[]"">00 04 00 00 00 00 D0 0C 01 00 02 00 00 00 1B 0A 00 00 00 00 7F 04 FF FF 00 00</SMBiosData></instance></class>
  </namespace>
  <namespace name=""root\Microsoft\Windows\Storage""><class name=""MSFT_PhysicalDisk"">{physical}</class></namespace>
</machine>");
            // Returns the full path of the written file, which the caller passes on as
            // WMI_MACHINE_FILE.
            return path;
        }
    }
}
