using System;

namespace Torritix.Tribbles.Plugins.AppTelemetry
{
    /// <summary>
    /// Contract for the event details. Used by repositoy to process events.
    /// </summary>
    [Serializable]
    public class RepoEventObj
    {
        /// <summary>
        /// API key associated with a DAWS account that is used by telemetry processor to retrieve account configurations 
        /// </summary>
        public string ApiKey { get; set; }

        /// <summary>
        /// Secret key associated with a DAWS account that is used by telemetry processor to retrieve account configurations
        /// </summary>
        public string SecretKey { get; set; }

        /// <summary>
        /// The event type <see cref="EventType"/>
        /// </summary>
        public EventType EventType { get; set; }

        /// <summary>
        /// The date/timestamp associated with the event. 
        /// </summary>
        public string EventDateTime { get; set; }

        /// <summary>
        /// Holds the application version that is associated with this event
        /// </summary>
        public string AppVersion { get; set; }

        /// <summary>
        /// Holds information for URL that is used within events (Ex: File Download)
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// Holds information for Filename that is used within events (Ex: File Download and Upload)
        /// </summary>
        public string Filename { get; set; }

        /// <summary>
        /// Holds information for the version of the file that was installed during install event
        /// </summary>
        public string FileVersion { get; set; }

        /// <summary>
        /// Holds the File size of the downloaded file
        /// </summary>
        public long? FileSize { get; set; }

        /// <summary>
        /// Holds the exit code of the installer that completed/failed
        /// </summary>
        public int? ExitCode { get; set; }

        /// <summary>
        /// Holds the item name (menu/button/declare event/etc on the screen)
        /// </summary>
        public string ItemName { get; set; }

        /// <summary>
        /// Holds the contents of the uploaded file
        /// </summary>
        public byte[] UploadedFile { get; set; }

        /// <summary>
        /// Holds the file name associated with uploaded file
        /// </summary>
        public string UploadedFilename { get; set; }

        /// <summary>
        /// Holds additional application event data. (Ex: Holds the information of "from" location of when user navigates)
        /// </summary>
        public string AdditionalData1 { get; set; }

        /// <summary>
        /// Holds additional application event data.
        /// </summary>
        public string AdditionalData2 { get; set; }

        /// <summary>
        /// The application specific tracking code that the event is associated with
        /// </summary>
        public string EventTrackingCode { get; set; }
    }
}
