/*
 * Runs the download stage: it starts the repository's downloads, polls the status every 500 ms
 * while it is Downloading, and hands over to ApplyUpdateProcess only when it is Downloaded; any
 * other result returns null. Cancel acts only while downloads are still running.
 */
namespace Torritix.Tribbles.Plugins.ContentUpdate.Repositories
{
    using System.Threading;

    /// <summary>
    /// Download Process.
    /// </summary>
    internal class DownloadProcess : IProcess
    {
        /// <summary>
        /// Target Repository to Repository
        /// </summary>
        private IContentUpdateRepo UpdateRepo;

        IProcess IProcess.Execute(IContentUpdateRepo updateRepo)
        {
            // Kept so Cancel can reach the repository that Execute is waiting on.
            UpdateRepo = updateRepo;
            IProcess process = null;
            updateRepo.StartDownloading();           
            while (updateRepo.UpdateStatus == UpdatingStatusEnum.Downloading)
            {
                Thread.Sleep(500);
            }
            if (updateRepo.UpdateStatus == UpdatingStatusEnum.Downloaded)
            {
                process = new ApplyUpdateProcess();
            }
            return process;
        }

        void IProcess.Cancel()
        {
            if ((UpdateRepo != null) && (UpdateRepo.UpdateStatus == UpdatingStatusEnum.Downloading))
            {
                UpdateRepo.CancelDownload();
            }
        }
    }
}
