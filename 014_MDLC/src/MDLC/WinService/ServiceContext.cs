/*
 * What the service shares with its parts: the logger that Program sets up, and the product version
 * of the service executable.
 */
using Torritix.Tribbles.Common.Logging;
using System.Reflection;

namespace MDLC.WinService
{
    public static class ServiceContext
    {
        public static ILog Logger { get; set; }

        public static string ProductVersion => typeof(ServiceContext).Assembly.GetName().Version.ToString();
    }
}
