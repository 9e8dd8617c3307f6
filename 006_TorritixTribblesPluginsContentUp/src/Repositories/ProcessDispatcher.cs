/*
 * Maps the current update status to the next stage: idle, failed or finished runs start a new
 * check, downloaded or rolling-back states go to the apply stage, and any other status, such as
 * Downloading or Applying, yields no process.
 */
namespace Torritix.Tribbles.Plugins.ContentUpdate.Repositories
{
    /// <summary>
    /// Process Dispatcher
    /// </summary>
    internal class ProcessDispatcher : IProcessDispatcher
    {
        IProcess IProcessDispatcher.CreateProcess(UpdatingStatusEnum updateStatus)
        {
            switch (updateStatus)
            {
                case UpdatingStatusEnum.Idle:
                case UpdatingStatusEnum.Failed:
                case UpdatingStatusEnum.ReadyToLaunch:
                    return new CheckUpdateProcess();
                case UpdatingStatusEnum.Downloaded:
                case UpdatingStatusEnum.RollingBack:
                    return new ApplyUpdateProcess();
                default:
                    return null;
            }
        }
    }
}
