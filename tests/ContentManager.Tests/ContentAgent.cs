/*
 * A test fixture that copies the built content repository into ProgramData, sets OOBE and removes
 * the stored system-info file, then starts the agent. It can start the agent on a copy of the
 * machine description whose Win32_ComputerSystem model is replaced. OperationTests share one
 * instance as a class fixture; MachineTests calls Start directly. Dispose stops the agent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Tests.Shared;

namespace ContentManager.Tests
{
    /// <summary>The shipped content set installed under ProgramData (the README's setup), and MDLCSvc.exe started on it.</summary>
    public sealed class ContentAgent : IDisposable
    {
        internal static readonly string AppData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Torritix", "Torritix Help & Support");
        internal static readonly string EnUs = Path.Combine(AppData, "ContentRepo", "Win10", "en-US");

        public ContentAgent()
        {
            Agent = Start();
        }

        public AgentProcess Agent { get; }

        /// <summary>Installs the content set (over what is there) and starts the agent on the example machine, its model changed when one is given.</summary>
        internal static AgentProcess Start(string model = null)
        {
            // Files are copied over the installed ones, so a file that a test changed is
            // overwritten by its shipped version on the next start.
            CopyTree(Path.Combine(AgentProcess.RepoRoot, "out", "ContentRepo"), Path.Combine(AppData, "ContentRepo"));
            AgentProcess.SetOobe(true);
            // No system-info file from an earlier run is left behind for this agent.
            File.Delete(Path.Combine(AppData, "SystemInfo", "sysinfo.dat"));
            var environment = new Dictionary<string, string>();
            if (model != null)
            {
                XDocument machine = XDocument.Load(Path.Combine(AgentProcess.RepoRoot, "stubs", "System.Management", "machine.xml"));
                machine.Descendants("class").Single(c => (string)c.Attribute("name") == "Win32_ComputerSystem").Descendants("Model").Single().Value = model;
                // The changed machine file goes to a fixed temp path passed as WMI_MACHINE_FILE.
                // Without a model the variable is not set.
                environment["WMI_MACHINE_FILE"] = Path.Combine(Path.GetTempPath(), "ContentManager.Tests.machine.xml");
                machine.Save(environment["WMI_MACHINE_FILE"]);
            }
            var agent = new AgentProcess().Start(environment);
            // Start returns only after the agent logs its start line, so callers can use its
            // services at once.
            agent.WaitForLog("Agent started with");
            return agent;
        }

        internal static void CopyTree(string from, string to)
        {
            foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                // The target keeps the path below from: from "/r/out" with the file
                // "/r/out/a/b.xml" gives to + "/a/b.xml".
                string target = to + file.Substring(from.Length);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
            }
        }

        public void Dispose()
        {
            Agent.Dispose();
        }
    }
}
