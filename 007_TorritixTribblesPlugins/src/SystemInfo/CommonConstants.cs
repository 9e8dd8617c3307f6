namespace Torritix.Tribbles.Plugins.SystemInfo
{
    /// <summary>
    /// Common constant definitions
    /// </summary>
    internal class CommonConstants
    {
        /// <summary>
        /// oem data key
        /// </summary>
        public const string OemData = "oobe/oemdata";

        /// <summary>
        /// checkbox data name
        /// </summary>
        public const string Checkbox = "checkbox2";

        /// <summary>
        /// value name
        /// </summary>
        public const string Value = "value";

        /// <summary>
        /// true
        /// </summary>
        public const string TrueValue = "TRUE";

        /// <summary>
        /// Unknown
        /// </summary>
        public const string UnknownValue = "Unknown";

        /// <summary>
        /// select from condition
        /// </summary>
        public const string SelectFrom = "SELECT {0} FROM {1}";

        /// <summary>
        /// Seagate disk manufacturer name
        /// </summary>
        public const string Seagate = "Seagate";

        /// <summary>
        /// Hitachi disk manufacturer name
        /// </summary>
        public const string Hitachi = "HITACHI";

        /// <summary>
        /// Maxtor disk manufacturer name
        /// </summary>
        public const string Maxtor = "Maxtor";

        /// <summary>
        /// WesternDigital disk manufacturer name
        /// </summary>
        public const string WesternDigital = "Western Digital";

        /// <summary>
        /// Samsung disk manufacturer name
        /// </summary>
        public const string Samsung = "Samsung";

        /// <summary>
        /// Error message if region cannot be found
        /// </summary>
        public const string RegionCannotBeFound = "Region cannot be found in mapping! Geographical location identifier: {0}";
    }
}
