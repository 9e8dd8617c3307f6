/*
 * Lists content-update states; underlying values follow declaration order, from zero for
 * NotStarted.
 */
namespace Torritix.Tribbles.Plugins.ContentUpdate
{
    public enum UpdatingStatusEnum
    {
        NotStarted,

        Downloading,

        DownloadCompleted,

        DownloadFailed,

        Applying,

        ApplyCompleted,

        ApplyFailed,

        Idle,

        Downloaded,

        Failed,

        RollingBack,

        ReadyToLaunch
    };
}
