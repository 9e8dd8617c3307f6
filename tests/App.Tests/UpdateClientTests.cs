using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace App.Tests
{
    public class UpdateClientTests
    {
        // The client's background Initialize when no connection to the Torritix Update service could be made (none runs
        // here): it must leave the process running. Run in a process of its own, since an unhandled exception ends it.
        [Fact]
        public void BackgroundInitializeWithoutAConnectionLeavesTheProgramRunning()
        {
            string dll = Path.Combine(Path.GetDirectoryName(typeof(UpdateClientTests).Assembly.Location), "ExternalSoldeVios.dll");
            string script = Path.Combine(Path.GetTempPath(), "update-client-" + Guid.NewGuid().ToString("N") + ".cs");
            File.WriteAllText(script, "ExternalSoldeVios.TorritixUpdateWcfClient.Initialize(1, \"00000000-0000-0000-0000-000000000000\");\n"
                + "System.Threading.Thread.Sleep(2000);\n");
            try
            {
                using (Process p = Process.Start(new ProcessStartInfo("csharp", "-r:\"" + dll + "\" \"" + script + "\"") { UseShellExecute = false }))
                {
                    Assert.True(p.WaitForExit(60000));
                    Assert.Equal(0, p.ExitCode);
                }
            }
            finally
            {
                File.Delete(script);
            }
        }
    }
}
