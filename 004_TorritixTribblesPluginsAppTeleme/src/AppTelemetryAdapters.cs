/*
 * Converts between the plugin's transport objects and its internal event record. AdaptHttpResponse
 * turns an HttpWebResponse into a Contracts.Response that carries a success flag and error text,
 * and it closes the response it is given. AdaptLoggerEventObj builds a RepoEventObj from a client
 * event in several steps. It fills in credentials and app version, falling back to settings values
 * and the running Plugin instance when the client leaves them empty, and stamps the current UTC
 * time. It then copies fields for application and file events and picks the EventType from the
 * event's exact runtime type. The two key fields are read once from settings and are shared by
 * every call.
 */
using System;
using System.Net;
using System.Web;
using Contracts = Torritix.Tribbles.Plugins.AppTelemetry.Contracts;

namespace Torritix.Tribbles.Plugins.AppTelemetry
{
    /// <summary>
    /// Contract Adapters used by AppTelemetry plugin
    /// </summary>
    public static class AppTelemetryAdapters
    {
        /// <summary>
        /// The API key used to register the application with DAWS accounts
        /// </summary>
        private static readonly string ApiKey = Properties.Settings.Default.ApiKey;

        /// <summary>
        /// The secret key used to register the application with DAWS accounts
        /// </summary>
        private static readonly string SecretKey = Properties.Settings.Default.SecretKey;

        /// <summary>
        /// Adapts the HTTP response object returned by .Net Framework (HttpWebResponse) into a contract that will be transmitted to the client site.
        /// </summary>
        /// <param name="response">HTTP Response object that will be adapted to be sent as a return response to the client. ( <see cref="System.Net.HttpWebResponse"/>)</param>
        /// <returns>The adapted HTTP contract response object <see cref="Contracts.Response"/>></returns>
        public static Contracts.Response AdaptHttpResponse(HttpWebResponse response)
        {
            var httpResponse = new Contracts.Response();

            // A null response gives a failure result with a resource message. It returns early, so
            // Close is never called on null.
            if (response == null)
            {
                httpResponse.IsLoggingSuccessful = false;
                httpResponse.ErrorDetails = Properties.Resources.HttpResponseNotAvailableMessage;
                return httpResponse;
            }
            else if (response.StatusCode == HttpStatusCode.OK)
            {
                // Only 200 OK counts as success. Other 2xx codes such as 204 fall to the else
                // branch and are reported as failures.
                httpResponse.IsLoggingSuccessful = true;
                // ErrorDetails is set to an empty string rather than null, so callers can read it
                // without a null check.
                httpResponse.ErrorDetails = string.Empty;
            }
            else
            {
                httpResponse.IsLoggingSuccessful = false;
                // Concatenation uses the enum name, so a 404 with description "Not Found" gives
                // "NotFound - Not Found".
                httpResponse.ErrorDetails = response.StatusCode + " - " + response.StatusDescription;
            }

            // Both the success and failure paths close the response here, so callers must not read
            // its stream after this method returns.
            response.Close();
            response = null;

            return httpResponse;
        }

        /// <summary>
        /// Adapts client event objects into a repository object used to process the events.
        /// </summary>
        /// <param name="loggerEventObj">Contains the event that is being logged</param>
        /// <returns>Returns an object that an instance of <see cref="RepoEventObj" /></returns>
        public static RepoEventObj AdaptLoggerEventObj(Contracts.LoggerEventObj loggerEventObj)
        {
            var repoEventObj = new RepoEventObj();

            // Null input gives null. Unsupported event types also give null, so callers cannot
            // tell these two cases apart.
            if (loggerEventObj == null)
            {
                return null;
            }

            // The keys are chosen as a pair. A non-empty client ApiKey brings the client's
            // SecretKey with it, even if that key is empty. Otherwise both keys come from
            // settings, so a client key is never mixed with the settings secret.
            if (!string.IsNullOrEmpty(loggerEventObj.ApiKey))
            {
                repoEventObj.ApiKey = loggerEventObj.ApiKey;
                repoEventObj.SecretKey = loggerEventObj.SecretKey;
            }
            else
            {
                repoEventObj.ApiKey = ApiKey;
                repoEventObj.SecretKey = SecretKey;
            }

            // The timestamp records when the adapter ran, not when the client raised the event. It
            // uses the invariant culture so the text does not change with the machine's locale.
            repoEventObj.EventDateTime = DateTime.UtcNow.ToString(System.Globalization.CultureInfo.InvariantCulture);
            if (!string.IsNullOrEmpty(loggerEventObj.AppVersion))
            {
                repoEventObj.AppVersion = loggerEventObj.AppVersion;
            }
            else
            {
                // This fallback needs the Plugin constructor to have run already, because
                // Plugin.Instance is assigned there.
                repoEventObj.AppVersion = Plugin.Instance.AppVersion;
            }

            // The `is` test also matches derived types. Any of the branches below may later
            // overwrite ItemName and the AdditionalData fields set here.
            if (loggerEventObj is Contracts.ApplicationEventObj)
            {
                Contracts.ApplicationEventObj eo = (Contracts.ApplicationEventObj)loggerEventObj;

                repoEventObj.ItemName = eo.ItemName;

                repoEventObj.AdditionalData1 = eo.AdditionalData1;
                repoEventObj.AdditionalData2 = eo.AdditionalData2;
            }

            // This is a separate if, not an else, so it runs whether or not the application block
            // above matched.
            if (loggerEventObj is Contracts.FileEventObj)
            {
                Contracts.FileEventObj eo = (Contracts.FileEventObj)loggerEventObj;

                repoEventObj.Url = eo.Url;
                repoEventObj.Filename = eo.FileName;
                repoEventObj.FileVersion = eo.FileVersion;
            }

            // The chain below compares exact types, so a subclass of any listed type matches none
            // of them and ends in the final null. Because of this, the order of the branches does
            // not change the result.
            if (loggerEventObj.GetType() == typeof(Contracts.ClickEventObj))
            {
                repoEventObj.EventType = EventType.ClickAction;

                Contracts.ClickEventObj eo = (Contracts.ClickEventObj)loggerEventObj;

                // Click events store ClickItemName as ItemName and move the event's ItemName into
                // AdditionalData1, replacing any value copied earlier.
                repoEventObj.ItemName = eo.ClickItemName;
                repoEventObj.AdditionalData1 = eo.ItemName;
            }
            else if (loggerEventObj.GetType() == typeof(Contracts.NavigationEventObj))
            {
                repoEventObj.EventType = EventType.NavigationAction;

                Contracts.NavigationEventObj eo = (Contracts.NavigationEventObj)loggerEventObj;
                // Navigation stores its source in AdditionalData1 and its destination in
                // AdditionalData2.
                repoEventObj.AdditionalData1 = eo.From;
                repoEventObj.AdditionalData2 = eo.To;
            }
            else if (loggerEventObj.GetType() == typeof(Contracts.NotificationEventObj))
            {
                repoEventObj.EventType = EventType.NotificationAction;

                Contracts.NotificationEventObj eo = (Contracts.NotificationEventObj)loggerEventObj;
                // Notification name goes to AdditionalData1 and its text to AdditionalData2.
                repoEventObj.AdditionalData1 = eo.NotificationName;
                repoEventObj.AdditionalData2 = eo.NotificationText;
            }
            else if (loggerEventObj.GetType() == typeof(Contracts.LoginEventObj))
            {
                repoEventObj.EventType = EventType.LoginAction;

                Contracts.LoginEventObj eo = (Contracts.LoginEventObj)loggerEventObj;
                // Login events keep their ItemName only in AdditionalData1. ItemName keeps
                // whatever the application block set, if anything.
                repoEventObj.AdditionalData1 = eo.ItemName;
            }
            else if (loggerEventObj.GetType() == typeof(Contracts.CustomEventObj))
            {
                repoEventObj.EventType = EventType.CustomEvent;

                Contracts.CustomEventObj eo = (Contracts.CustomEventObj)loggerEventObj;
                // Custom events carry their name and payload in the two AdditionalData slots.
                repoEventObj.AdditionalData1 = eo.EventName;
                repoEventObj.AdditionalData2 = eo.EventData;
            }
            else if(loggerEventObj.GetType() == typeof(Contracts.HeartbeatEventObj))
            {
                // This branch and the others that only set EventType rely on the earlier `is`
                // blocks for fields such as Url, Filename and FileVersion.
                repoEventObj.EventType = EventType.ApplicationHeartbeat;
            }
            else if (loggerEventObj.GetType() == typeof(Contracts.DownloadStartedEventObj))
            {
                repoEventObj.EventType = EventType.DownloadStarted;
            }
            else if (loggerEventObj.GetType() == typeof(Contracts.DownloadCompletedEventObj))
            {
                repoEventObj.EventType = EventType.DownloadCompleted;
            }
            else if (loggerEventObj.GetType() == typeof(Contracts.DownloadFailedEventObj))
            {
                repoEventObj.EventType = EventType.DownloadFailed;
            }
            else if (loggerEventObj.GetType() == typeof(Contracts.InstallationCompletedEventObj))
            {
                repoEventObj.EventType = EventType.InstallationCompleted;
            }
            else if (loggerEventObj.GetType() == typeof(Contracts.InstallationFailedEventObj))
            {
                repoEventObj.EventType = EventType.InstallationFailed;
            }
            else if (loggerEventObj.GetType() == typeof(Contracts.InstallationSkippedEventObj))
            {
                repoEventObj.EventType = EventType.InstallationSkipped;
            }
            else if (loggerEventObj.GetType() == typeof(Contracts.InstallationStartedEventObj))
            {
                repoEventObj.EventType = EventType.InstallationStarted;
            }
            else if (loggerEventObj.GetType() == typeof(Contracts.FileUploadedEventObj))
            {
                repoEventObj.EventType = EventType.FileUploaded;
            }
            else if (loggerEventObj.GetType() == typeof(Contracts.FileUploadFailedEventObj))
            {
                repoEventObj.EventType = EventType.FileUploadFailed;
            }
            else if (loggerEventObj.GetType() == typeof(Contracts.FileUploadSkippedEventObj))
            {
                repoEventObj.EventType = EventType.FileUploadSkipped;
            }
            else if (loggerEventObj.GetType() == typeof(Contracts.ApplicationExitedEventObj))
            {
                repoEventObj.EventType = EventType.ApplicationExited;

                Contracts.ApplicationExitedEventObj eo = (Contracts.ApplicationExitedEventObj)loggerEventObj;

                // Exit events use the same field mapping as click events: ClickItemName becomes
                // ItemName and ItemName moves to AdditionalData1.
                repoEventObj.ItemName = eo.ClickItemName;
                repoEventObj.AdditionalData1 = eo.ItemName;
            }
            else if (loggerEventObj.GetType() == typeof(Contracts.ApplicationStartedEventObj))
            {
                repoEventObj.EventType = EventType.ApplicationStarted;
            }
            else if (loggerEventObj.GetType() == typeof(Contracts.ButtonClickEventObj))
            {
                repoEventObj.EventType = EventType.ButtonClicked;
            }
            else if (loggerEventObj.GetType() == typeof(Contracts.ItemClickEventObj))
            {
                repoEventObj.EventType = EventType.MenuItemClicked;
            }
            else
            {
                // An unlisted type discards the partly filled object and returns null, the same
                // result as null input.
                return null;
            }

            return repoEventObj;
        }
    }
}
