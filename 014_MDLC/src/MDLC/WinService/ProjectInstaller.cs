/*
 * Registers the agent's Windows service: the installer class that AssemblyInstaller runs for /i and /u.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace MDLC.WinService
{
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        public ProjectInstaller()
        {
            Installers.Add(new ServiceProcessInstaller { Account = ServiceAccount.LocalSystem });
            Installers.Add(new ServiceInstaller
            {
                ServiceName = Properties.Resources.strAgentServiceName,
                DisplayName = Properties.Resources.strAgentServiceName,
                StartType = ServiceStartMode.Automatic
            });
        }
    }
}
