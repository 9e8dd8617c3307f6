/*
 * Short keys for the name=value pairs of the device info header that
 * AppTelemetryRepo.GetDeviceInfoHeader builds; the order of the pairs is set there, not here.
 */
namespace Torritix.Tribbles.Plugins.AppTelemetry.Repository
{
    public static class InfoHeaderKeys
    {
        public static readonly string ServiceTag = "st"; //eg: ABCD123
        public static readonly string PlatformName = "pn"; //e.g., Inspiron 545
        public static readonly string PlatformId = "pid";  //e.g., C6F2080C-770E-B95E-8F07-8B74585A3753
        public static readonly string LanguageCultureName = "lc";
        public static readonly string OsVersion = "osver"; //Operating System version (e.g.,Windows 7-SP1-64bit
        public static readonly string GeoId = "geoid"; //GEOID of the geography that the product is ordered for.
        public static readonly string Cpu = "cpu"; // e.g., Intel Pentium 4542.293
        public static readonly string BiosVersion = "bv";    // like A11, it is Version attribute from Win32_Bios or SMBios
        public static readonly string FreeDiskSpace = "gbf";  // e.g.g. 232.72
        /// <summary>
        /// Filled from the summary's RamSize.
        /// </summary>
        public static readonly string TotalSystemMemory = "m";
        /// <summary>
        /// Filled from OOBECompleteDate, formatted with the invariant culture.
        /// </summary>
        public static readonly string OOBECompleteDate = "ocd"; 
    }
}
