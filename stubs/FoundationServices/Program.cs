/*
 * Stand-in for "Torritix Foundation Services", another agent of the maker's that is not in this repo
 * and that the LANLAREL SDK (010 LANLAREL/SDK) calls at net.pipe://localhost/Torritix Foundation Services/...
 * It is the framework stand-in's agent under that service name, run by mono-service like MDLCSvc.exe,
 * from out/: it loads the SystemInfo (007) and AppTelemetry (004) plugins of the build and its own
 * Notification plugin (NotificationPlugin.cs). Its capabilities' ports derive from its service name,
 * so it runs beside MDLCSvc.exe without clashing; its log is
 * <ProgramData>/Torritix/Torritix Foundation Services/Logs/FoundationServices.log.
 * Start: cd out && MONO_IOMAP=all WMI_MACHINE_FILE=... mono-service --no-daemon -l:foundation.lock FoundationServices.exe
 */
using System.ServiceProcess;
using Torritix.Client.Framework.Agent;

namespace FoundationServices
{
    internal class FoundationService : AgentService
    {
        public FoundationService()
            : base(new AgentConfig
            {
                ProductName = "Torritix Foundation Services",
                ProductVersion = "1.0.0",
                ServiceName = "Torritix Foundation Services",
                LogPrefixName = "FoundationServices",
                PluginWildcards = new[] { "Torritix.SystemInfo.Agent.Plugin*.dll", "Torritix.AppTelemetry.Agent.Plugin*.dll", "FoundationServices.exe" }
            })
        {
        }

        private static void Main()
        {
            ServiceBase.Run(new FoundationService());
        }
    }
}
