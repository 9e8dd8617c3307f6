/*
 * Defines the data contracts sent to the telemetry logger. Every event class derives from
 * LoggerEventObj, so each one carries the ApiKey and SecretKey fields, the event time and the app
 * version. Many subclasses are empty and differ from their base only by type name. FileEventObj
 * extends ApplicationEventObj, so file events also carry ItemName and the two AdditionalData
 * fields. Response stands apart and reports the outcome of logging.
 */
using System;
using System.Runtime.Serialization;

namespace Torritix.Tribbles.Plugins.AppTelemetry.Contracts
{
    /// <summary>
    /// This is the base of every event contract, so its data members are serialized for all derived
    /// events, and renaming one changes every event's message.
    /// </summary>
    [DataContract]
    public class LoggerEventObj
    {
        [DataMember]
        public string ApiKey { get; set; }

        [DataMember]
        public string SecretKey { get; set; }

        [DataMember]
        public DateTime EventDateTime { get; set; }

        [DataMember]
        public string AppVersion { get; set; }

    }

    /// <summary>
    /// Adds nothing to the base, so a heartbeat is told apart only by its type.
    /// </summary>
    [DataContract]
    public class HeartbeatEventObj : LoggerEventObj
    {
    }

    [DataContract]
    public class LoginEventObj : LoggerEventObj
    {
        [DataMember]
        public string ItemName { get; set; }

    }
    [DataContract]
    public class ClickEventObj : LoggerEventObj
    {
        [DataMember]
        public string ClickItemName { get; set; }
        [DataMember]
        public string ItemName { get; set; }
    }

    /// <summary>
    /// Entry made to the MDS for each file interaction that the application has
    /// </summary>
    [DataContract]
    public class FileEventObj : ApplicationEventObj
    {
        /// <summary>
        /// Declared ahead of its base ApplicationEventObj, which C# allows. A file event holds
        /// these three fields plus the ItemName and AdditionalData fields it inherits.
        /// </summary>
        [DataMember]
        public string Url { get; set; }

        [DataMember]
        public string FileName { get; set; }

        [DataMember]
        public string FileVersion { get; set; }
    }

    /// <summary>
    /// Entry made when an application has performed something other that a file interaction
    /// </summary>
    [DataContract]
    public class ApplicationEventObj : LoggerEventObj
    {
        /// <summary>
        /// This is the base of FileEventObj, and through it of every file event. It is also the
        /// base of ButtonClickEventObj, ItemClickEventObj and ApplicationExitedEventObj.
        /// </summary>
        [DataMember]
        public string ItemName { get; set; }

        [DataMember]
        public string AdditionalData1 { get; set; }

        [DataMember]
        public string AdditionalData2 { get; set; }
    }

    [DataContract]
    public class ButtonClickEventObj : ApplicationEventObj
    {
    }

    /// <summary>
    /// The event name and the payload are free strings, so the contract sets no format for
    /// EventData.
    /// </summary>
    [DataContract]
    public class CustomEventObj : LoggerEventObj
    {
        [DataMember]
        public string EventName { get; set; }
        [DataMember]
        public string EventData { get; set; }
    }

    [DataContract]
    public class DownloadCompletedEventObj : FileEventObj
    {
    }

    [DataContract]
    public class DownloadFailedEventObj : FileEventObj
    {
    }

    [DataContract]
    public class DownloadStartedEventObj : FileEventObj
    {
    }

    [DataContract]
    public class InstallationSkippedEventObj : FileEventObj
    {
    }


    [DataContract]
    public class ItemClickEventObj : ApplicationEventObj
    {
    }

    [DataContract]
    public class NavigationEventObj : LoggerEventObj
    {
        [DataMember]
        public string From { get; set; }

        [DataMember]
        public string To { get; set; }
    }

    [DataContract]
    public class NotificationEventObj : LoggerEventObj
    {
        [DataMember]
        public string NotificationName { get; set; }

        [DataMember]
        public string NotificationText { get; set; }
    }

    /// <summary>
    /// This is not an event, since it does not derive from LoggerEventObj. It reports whether
    /// logging succeeded, with ErrorDetails as text.
    /// </summary>
    [DataContract]
    public class Response
    {
        [DataMember]
        public bool IsLoggingSuccessful { get; set; }

        [DataMember]
        public string ErrorDetails { get; set; }
    }

    [DataContract]
    public class FileUploadedEventObj : FileEventObj
    {
    }

    [DataContract]
    public class FileUploadSkippedEventObj : FileEventObj
    {
    }

    [DataContract]
    public class FileUploadFailedEventObj : FileEventObj
    {
    }

    [DataContract]
    public class InstallationStartedEventObj : FileEventObj
    {
    }

    [DataContract]
    public class InstallationCompletedEventObj : FileEventObj
    {
    }


    [DataContract]
    public class InstallationFailedEventObj : FileEventObj
    {
    }

    /// <summary>
    /// Derives from FileEventObj rather than ApplicationEventObj, so a start event also carries
    /// Url, FileName and FileVersion.
    /// </summary>
    [DataContract]
    public class ApplicationStartedEventObj : FileEventObj
    {
    }

    /// <summary>
    /// Derives from ApplicationEventObj, unlike ApplicationStartedEventObj, so it has no file
    /// fields, and it adds ClickItemName.
    /// </summary>
    [DataContract]
    public class ApplicationExitedEventObj : ApplicationEventObj
    {
        [DataMember]
        public string ClickItemName { get; set; }

        [DataMember]
        public string ItemName { get; set; }
    }
}
