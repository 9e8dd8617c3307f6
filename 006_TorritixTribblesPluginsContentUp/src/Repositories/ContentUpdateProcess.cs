/*
 * Defines two steps of an update chain. In each step, Execute works on the repository and returns
 * the next step to run, or null to end the chain. The check step asks the repository for an update
 * only when the server is not under maintenance, and it hands over a new DownloadProcess when one
 * is found. The apply step applies the update and always ends the chain.
 */
using Torritix.Tribbles.ContentUpdate.Common;
using System.Threading;

namespace Torritix.Tribbles.Plugins.ContentUpdate.Repositories
{
    /// <summary>
    /// Implement the apply update progress
    /// </summary>
    class ApplyUpdateProcess : IProcess
    {
        /// <summary>
        /// Kept from Execute so Cancel can poll the repository's status. If it is still null,
        /// Execute has not run and Cancel returns at once.
        /// </summary>
        private IContentUpdateRepo UpdateRepo = null;

        IProcess IProcess.Execute(IContentUpdateRepo updateRepo)
        {
            UpdateRepo = updateRepo;
            updateRepo.ApplyUpdate();

            return null;
        }

        void IProcess.Cancel()
        {
            if (UpdateRepo != null)
            {
                // Cancel does not interrupt the apply. It blocks in 500 ms sleeps until the status
                // leaves Applying, with no timeout.
                while (UpdateRepo.UpdateStatus == UpdatingStatusEnum.Applying)
                {
                    Thread.Sleep(500);
                }
            }
        }
    }

    /// <summary>
    /// Implement the get update progress
    /// </summary>
    class CheckUpdateProcess : IProcess
    {
        /// <summary>
        /// Reading IsUnderMaintenance sends a HEAD request for a flag file each time, and any
        /// WebException counts as not under maintenance.
        /// </summary>
        private IContentServerStatus ServerStatusDetector = new ContentServerStatusDetector();

        IProcess IProcess.Execute(IContentUpdateRepo updateRepo)
        {
            IProcess nextProcess = null;

            // First detect the maintenance status
            if (!ServerStatusDetector.IsUnderMaintenance)
            {
                // Only a true result continues to a download; false or maintenance returns null.
                if (updateRepo.CheckUpdate())
                {
                    nextProcess = new DownloadProcess();
                }
            }
            else
            {
                PluginContext.Logger.Info("The content server is under maintenance.");
            }
            return nextProcess;
        }

        void IProcess.Cancel()
        {
            // Check update typically can be finished in construct time
        }
    }
}
