using Torritix.Tribbles.Common.Logging;

namespace Torritix.Tribbles.Plugins.SystemInfo
{
    /// <summary>
    /// A class for RegionCountry
    /// </summary>
    public class RegionCountry
    {
        /// <summary>
        /// Gets or sets GeoWinApi.
        /// </summary>
        internal IGeoWinApi Geo { get { return this.geo ?? (this.geo = new GeoWinApi()); } set { this.geo = value; } }
        private IGeoWinApi geo;

        private static ILog Logger
        {
            get { return Plugin.Instance.Log; }
        }

        /// <summary>
        /// Gets Geographical backup region.
        /// </summary>
        /// <param name="isCurrentUser">True/False if is current user</param>
        /// <returns>Region which taken from backup map</returns>
        public string Region(bool isCurrentUser = false)
        {
            var region = string.Empty;

            if (Geo != null)
            {
                var geoID = 0;
                if (!isCurrentUser)
                {
                    region = Geo.GetLocationName();
                }
                else
                {
                    Common.Impersonator.RunImpersonated(() => region = Geo.GetLocationName());
                }

                if (string.IsNullOrEmpty(region))
                {
                    // Log the geographical identifier
                    Logger.Debug(CommonConstants.RegionCannotBeFound, geoID);
                }
            }

            return region;
        }

        /// <summary>
        /// Gets GeoID.
        /// </summary>
        /// <returns>Geo ID</returns>
        public int GetGeoID()
        {
            var geoID = 0;

            if (Geo != null)
            {
                Common.Impersonator.RunImpersonated(() => geoID = Geo.GetGeoID());
                
                if (geoID == 0)
                {
                    //Log the geographical identifier
                    Logger.Debug(CommonConstants.RegionCannotBeFound, geoID);
                }
            }

            return geoID;
        }
    }
}
