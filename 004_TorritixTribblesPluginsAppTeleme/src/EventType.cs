/*
 * Lists twenty event kinds with implicit values, NavigationAction as 0 through FileUploadFailed as
 * 19, so inserting a member shifts every later number.
 */
namespace Torritix.Tribbles.Plugins.AppTelemetry
{
    public enum EventType
    {
        NavigationAction,
        ClickAction,
        LoginAction,
        NotificationAction,
        CustomEvent,
        ApplicationHeartbeat,
        DownloadStarted,
        DownloadCompleted,
        DownloadFailed,
        InstallationStarted,
        InstallationCompleted,
        InstallationFailed,
        InstallationSkipped,
        ApplicationStarted,
        ApplicationExited,
        ButtonClicked,
        MenuItemClicked,
        FileUploaded,
        FileUploadSkipped,
        FileUploadFailed
    }
}
