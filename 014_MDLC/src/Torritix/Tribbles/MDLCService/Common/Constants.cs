/*
 * Holds the registry location, value name and expected value that show whether Windows setup has
 * finished, together with the API and secret key constants.
 */
namespace Torritix.Tribbles.MDLCService.Common
{
    public class Constants
    {
        internal const string ApiKey = "YOUR_API_KEY";
        internal const string SecretKey = "YOUR_SECRET_KEY";
        public static readonly string OobePathKey = @"Software\Microsoft\Windows\CurrentVersion\Setup\State";
        public static readonly string OobeKey = "ImageState";
        public static readonly string OobeComplete = "IMAGE_STATE_COMPLETE";
    }
}
