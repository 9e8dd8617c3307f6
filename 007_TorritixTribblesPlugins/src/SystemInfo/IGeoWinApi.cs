using System;
using Torritix.Tribbles.Common.Logging;

namespace Torritix.Tribbles.Plugins.SystemInfo
{
    internal interface IGeoWinApi
    {
        /// <summary>
        /// Gets the location name based on system settings.
        /// </summary>
        /// <returns>The location name based on system settings.</returns>
        String GetLocationName();

        /// <summary>
        /// Gets the geographical location identifier.
        /// </summary>
        /// <returns>The geographical location identifier.</returns>
        int GetGeoID();
    }
}
