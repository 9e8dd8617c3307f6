/*
 * Declares the WCF service contract through which clients report application telemetry. Each
 * operation takes one event object for a single occurrence, such as a click, navigation, login,
 * heartbeat, download, installation, file upload or application start and exit, and returns a
 * Response. The interface holds no state and needs no call order, so operations can be called
 * independently.
 */
using System.ServiceModel;

using Torritix.Client.Framework.Security;
using Torritix.Tribbles.Plugins.AppTelemetry.Contracts;

namespace Torritix.Tribbles.Plugins.AppTelemetry.Capabilities
{
    [ServiceContract]
    [AuthenticationRequired]
    public interface IAppTelemetryApi
    {
        /// <summary>
        /// No operation sets IsOneWay, so each is request-reply and the caller waits for its
        /// Response. WCF takes the operation name from the method name by default, so renaming a
        /// method changes the contract that clients bind to.
        /// </summary>
        [OperationContract]
        Response LogClickEvent(ClickEventObj clickEventObj);

        [OperationContract]
        Response LogNavigationEvent(NavigationEventObj navigationEventObj);

        [OperationContract]
        Response LogLoginEvent(LoginEventObj loginEventObj);

        [OperationContract]
        Response LogNotificationEvent(NotificationEventObj notificationEventObj);

        [OperationContract]
        Response LogCustomEvent(CustomEventObj customEventObj);

        [OperationContract]
        Response LogHeartbeat(HeartbeatEventObj heartbeatEventObj);

        [OperationContract]
        Response LogDownloadStartedEvent(DownloadStartedEventObj downloadStartedEvent);

        [OperationContract]
        Response LogDownloadCompletedEvent(DownloadCompletedEventObj dowloadCompletedEvent);

        [OperationContract]
        Response LogDownloadFailedEvent(DownloadFailedEventObj donwloadFailedEvent);

        [OperationContract]
        Response LogInstallationStarted(InstallationStartedEventObj installationStartedEvent);

        [OperationContract]
        Response LogInstallationCompleted(InstallationCompletedEventObj installationCompletedEvent);

        [OperationContract]
        Response LogInstallationFailed(InstallationFailedEventObj installationFailedEvent);

        [OperationContract]
        Response LogInstallationSkipped(InstallationSkippedEventObj installationSkippedEvent);

        [OperationContract]
        Response LogFileUploaded(FileUploadedEventObj fileUploadedEvent);

        [OperationContract]
        Response LogFileUploadSkipped(FileUploadSkippedEventObj fileUploadSkippedEvent);

        [OperationContract]
        Response LogFileUploadFailed(FileUploadFailedEventObj fileUploadFailedEvent);

        [OperationContract]
        Response LogApplicationStarted(ApplicationStartedEventObj applicationStartedEvent);

        [OperationContract]
        Response LogApplicationExited(ApplicationExitedEventObj applicationExitEvent);

        /// <summary>
        /// This takes ButtonClickEventObj, a different type from the ClickEventObj used by
        /// LogClickEvent, so the two operations do not accept each other's payloads.
        /// </summary>
        [OperationContract]
        Response LogButtonClicked(ButtonClickEventObj buttonClickedEvent);

        [OperationContract]
        Response LogMenuItemClicked(ItemClickEventObj menuItemClickedEvent);
    }
}
