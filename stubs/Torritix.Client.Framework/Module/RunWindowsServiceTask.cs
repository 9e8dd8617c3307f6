/*
 * Stand-in for the maker's agent framework (Torritix.Client.Module): RunWindowsServiceTask, a
 * Windows scheduled task that starts the agent's service again later (014 keeps one while OOBE is
 * unfinished).
 *
 * Not done here: there is no Task Scheduler on this machine, so nothing will run the service
 * later. The task is kept only as a record, <data root>\<service name>\Tasks\<task name>.task, so
 * that Exists, Create and Delete behave as they would for the real task.
 */
using System;
using System.Globalization;
using System.IO;
using Torritix.Client.Framework;

namespace Torritix.Client.Module
{
    public enum RunTasks
    {
        RunDLC
    }

    public class RunWindowsServiceTask
    {
        private readonly string serviceName;
        private readonly string recordPath;

        public RunWindowsServiceTask(string taskName, string serviceName)
        {
            this.serviceName = serviceName;
            recordPath = Path.Combine(FrameworkPaths.DataRoot, serviceName, "Tasks", taskName + ".task");
        }

        public bool Exists()
        {
            return File.Exists(recordPath);
        }

        public void Create()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(recordPath));
            File.WriteAllText(recordPath, string.Format(CultureInfo.InvariantCulture,
                "Start service \"{0}\"; created {1:o}{2}", serviceName, DateTime.Now, Environment.NewLine));
        }

        public void Delete()
        {
            File.Delete(recordPath);
        }
    }
}
