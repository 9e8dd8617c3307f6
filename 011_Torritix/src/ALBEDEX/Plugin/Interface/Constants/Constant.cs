/*
 * Holds the app name that plugin services use when none is passed.
 */
namespace ALBEDEX.Plugin.Interface.Constants
{
    class Constant
    {
        internal const string DefaultAppName = "Torritix Help & Support";
    }
}
