namespace Torritix.Tribbles.Plugins.ContentUpdate.Repositories
{
    /// <summary>One stage of an update run; Execute returns the next stage, or null when the run ends.</summary>
    internal interface IProcess
    {
        IProcess Execute(IContentUpdateRepo updateRepo);

        void Cancel();
    }

    /// <summary>Chooses the stage that a run starts with from the repository's status.</summary>
    internal interface IProcessDispatcher
    {
        IProcess CreateProcess(UpdatingStatusEnum updateStatus);
    }

    public interface IContentUpdateRepo
    {
        bool CheckUpdate();

        void StartDownloading();

        UpdatingStatusEnum UpdateStatus { get; }

        bool ApplyUpdate();

        void CancelDownload();
    }
}
