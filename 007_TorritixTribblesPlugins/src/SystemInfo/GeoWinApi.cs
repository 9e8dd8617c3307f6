using System;

using System.Runtime.InteropServices;
using System.Text;

namespace Torritix.Tribbles.Plugins.SystemInfo
{
    /// <summary>
    /// A class of GeoWinApi
    /// </summary>
    internal class GeoWinApi : IGeoWinApi
    {
        private const Int32 GEOCLASSNATION = 16;
        private const Int32 GEONATION = 1;
        private const Int32 GEOLATITUDE = 2;
        private const Int32 GEOLONGITUDE = 3;
        private const Int32 GEOISO2 = 4;
        private const Int32 GEOISO3 = 5;
        private const Int32 GEORFC1766 = 6;
        private const Int32 GEOLCID = 7;
        private const Int32 GEOFRIENDLYNAME = 8;
        private const Int32 GEOOFFICIALNAME = 9;
        private const Int32 GEOTIMEZONES = 10;
        private const Int32 GEOOFFICIALLANGUAGES = 11;
        
        /// <summary>
        /// WinAPI to get the user's geographical location identifier.
        /// </summary>
        [DllImport("kernel32.dll")]
        internal static extern int GetUserGeoID(int geoId);

        /// <summary>
        /// WinAPI to get the Location custom string.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, ThrowOnUnmappableChar= true)]
        internal static extern int GetGeoInfo(int geoid, int geoType, StringBuilder geoData, int cchData, ushort langid);

        /// <summary>
        /// WinAPI to get user default lcid.
        /// </summary>
        [DllImport("kernel32.dll")]
        internal static extern UInt32 GetUserDefaultLCID();

        /// <summary>
        ///WinAPI to get the UI language setting of the current user profile.
        /// </summary>
        [DllImport("Kernel32.dll", CharSet = CharSet.Auto)]
        internal static extern UInt16 GetUserDefaultUILanguage();

        /// <summary>
        /// Gets Location  name.
        /// </summary>
        /// <returns>Location name</returns>
        public string GetLocationName()
        {
            var geoId = GetUserGeoID(GEOCLASSNATION);
            var defaultLcid = GetUserDefaultLCID();
            var buffer = new StringBuilder(50);
            GetGeoInfo(geoId, GEOFRIENDLYNAME, buffer, buffer.Capacity, (ushort)defaultLcid);
            return buffer.ToString();
        }

        /// <summary>
        /// Gets the geographical location identifier.
        /// </summary>
        /// <returns>Geo ID</returns>
        public int GetGeoID()
        {
            return GetUserGeoID(GEOCLASSNATION);
        }
    }
}
