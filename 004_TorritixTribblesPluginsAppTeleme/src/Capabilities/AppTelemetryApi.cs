/*
 * Turns each typed telemetry event into a Response by passing it through one shared LogEvent step.
 * That step rejects a null event, or one with an empty ApiKey or SecretKey, and otherwise hands
 * the event to AppTelemetryRepo.LogEvent. Every public LogXxx method runs that step inside
 * Tryblock.Run, keeps the result in a local that starts as null, and returns it. Whether the
 * outcome is also written to the plugin log depends on the DisableBuffer setting, which is read on
 * each call. No state is kept between calls, and subclasses can replace the checks by overriding
 * LogEvent.
 */
using System.Linq;
using Torritix.Client.Framework;
using Torritix.Tribbles.Plugins.AppTelemetry.Contracts;
using Torritix.Tribbles.Plugins.AppTelemetry.Repository;
using Torritix.Tribbles.Common.Logging;

namespace Torritix.Tribbles.Plugins.AppTelemetry.Capabilities
{
    /// <summary>
    /// Each public method takes a specific event subclass and passes it to LogEvent as a
    /// LoggerEventObj, so the methods differ only in their argument type and in the tag used in log
    /// text.
    /// </summary>
    public class AppTelemetryApi : IAppTelemetryApi
    {
        #region Public methods

        /// <summary>
        /// Resolved through Plugin.Instance on every access rather than stored, so the class holds
        /// no fields and uses whatever log the plugin instance exposes at call time.
        /// </summary>
        private static ILog Logger
        {
            get { return Plugin.Instance.Log; }
        }

        /// <summary>
        /// Returns the Response from LogEvent, or null if Tryblock.Run finishes without the
        /// delegate assigning one, for example when LogEvent throws and Tryblock.Run does not pass
        /// the exception on.
        /// </summary>
        public Response LogClickEvent(ClickEventObj clickEventObj)
        {
            Response response = null;

            // The arguments are the work delegate, the logger, and a handler that takes an
            // exception and logs it under the same LogClickAction tag.
            Tryblock.Run(() =>
            {
                response = LogEvent(clickEventObj);
                // The outcome line is written only when DisableBuffer is true. When it is false,
                // the delegate returns right after storing the response, so success and failure
                // are not logged here, though the Response still reaches the caller.
                if (!Properties.Settings.Default.DisableBuffer)
                {
                    return;
                }
                // On failure, ErrorDetails is appended, so a rejected key check logs
                // "LogClickAction: Failed. ApiKey, SecretKey are required.".
                if (response.IsLoggingSuccessful)
                    Logger.Info("LogClickAction: Success.");
                else
                    Logger.Error("LogClickAction: Failed. " + response.ErrorDetails);
            },
            Logger,
            ex => { Logger.Error("LogClickAction: Failed. " + ex); });

            // Returned whether or not anything was logged, so callers must check
            // IsLoggingSuccessful themselves.
            return response;
        }

        /// <summary>
        /// Same flow as LogClickEvent for a NavigationEventObj; log lines use the tag
        /// LogNavigationAction, matching EventType.NavigationAction rather than the method name.
        /// </summary>
        public Response LogNavigationEvent(NavigationEventObj navigationEventObj)
        {
            Response response = null;

            Tryblock.Run(() =>
            {
                response = LogEvent(navigationEventObj);
                if (!Properties.Settings.Default.DisableBuffer)
                {
                    return;
                }
                if (response.IsLoggingSuccessful)
                    Logger.Info("LogNavigationAction: Success.");
                else
                    Logger.Error("LogNavigationAction: Failed. " + response.ErrorDetails);
            },
            Logger,
            ex => { Logger.Error("LogNavigationAction: Failed. " + ex); });

            return response;
        }

        /// <summary>
        /// Handles a LoginEventObj; log lines say LogLoginAction, not LogLoginEvent, which matters
        /// when searching logs.
        /// </summary>
        public Response LogLoginEvent(LoginEventObj loginEventObj)
        {
            Response response = null;

            Tryblock.Run(() =>
            {
                response = LogEvent(loginEventObj);
                if (!Properties.Settings.Default.DisableBuffer)
                {
                    return;
                }
                if (response.IsLoggingSuccessful)
                    Logger.Info("LogLoginAction: Success.");
                else
                    Logger.Error("LogLoginAction: Failed. " + response.ErrorDetails);
            },
            Logger,
            ex => { Logger.Error("LogLoginAction: Failed. " + ex); });

            return response;
        }

        /// <summary>
        /// Handles a NotificationEventObj under the log tag LogNotificationAction; the outcome is
        /// logged only when DisableBuffer is true.
        /// </summary>
        public Response LogNotificationEvent(NotificationEventObj notificationEventObj)
        {
            Response response = null;

            Tryblock.Run(() =>
            {
                response = LogEvent(notificationEventObj);
                if (!Properties.Settings.Default.DisableBuffer)
                {
                    return;
                }
                if (response.IsLoggingSuccessful)
                    Logger.Info("LogNotificationAction: Success.");
                else
                    Logger.Error("LogNotificationAction: Failed. " + response.ErrorDetails);
            },
            Logger,
            ex => { Logger.Error("LogNotificationAction: Failed. " + ex); });
            return response;
        }

        /// <summary>
        /// Handles a CustomEventObj; here the log tag equals the method name, LogCustomEvent.
        /// </summary>
        public Response LogCustomEvent(CustomEventObj customEventObj)
        {
            Response response = null;

            Tryblock.Run(() =>
            {
                response = LogEvent(customEventObj);
                if (!Properties.Settings.Default.DisableBuffer)
                {
                    return;
                }
                if (response.IsLoggingSuccessful)
                    Logger.Info("LogCustomEvent: Success.");
                else
                    Logger.Error("LogCustomEvent: Failed. " + response.ErrorDetails);
            },
            Logger,
            ex => { Logger.Error("LogCustomEvent: Failed. " + ex); });
            return response;
        }

        /// <summary>
        /// Heartbeat events are logged under LogApplicationHeartBeat, so a log search for
        /// LogHeartbeat will not find them.
        /// </summary>
        public Response LogHeartbeat(HeartbeatEventObj heartbeatEventObj)
        {
            Response response = null;

            Tryblock.Run(() =>
            {
                response = LogEvent(heartbeatEventObj);
                if (!Properties.Settings.Default.DisableBuffer)
                {
                    return;
                }
                if (response.IsLoggingSuccessful)
                    Logger.Info("LogApplicationHeartBeat: Success.");
                else
                    Logger.Error("LogApplicationHeartBeat: Failed. " + response.ErrorDetails);
            },
            Logger,
            ex => { Logger.Error("LogApplicationHeartBeat: Failed. " + ex); });
            return response;
        }

        /// <summary>
        /// Handles a DownloadStartedEventObj; the response stays null unless LogEvent returns.
        /// </summary>
        public Response LogDownloadStartedEvent(DownloadStartedEventObj downloadStartedEvent)
        {
            Response response = null;

            Tryblock.Run(() =>
            {
                response = LogEvent(downloadStartedEvent);
                if (!Properties.Settings.Default.DisableBuffer)
                {
                    return;
                }
                if (response.IsLoggingSuccessful)
                    Logger.Info("LogDownloadStartedEvent: Success.");
                else
                    Logger.Error("LogDownloadStartedEvent: Failed. " + response.ErrorDetails);
            },
            Logger,
            ex => { Logger.Error("LogDownloadStartedEvent: Failed. " + ex); });
            return response;
        }

        /// <summary>
        /// Handles a DownloadCompletedEventObj under the log tag LogDownloadCompletedEvent.
        /// </summary>
        public Response LogDownloadCompletedEvent(DownloadCompletedEventObj dowloadCompletedEvent)
        {
            Response response = null;

            Tryblock.Run(() =>
            {
                response = LogEvent(dowloadCompletedEvent);
                if (!Properties.Settings.Default.DisableBuffer)
                {
                    return;
                }
                if (response.IsLoggingSuccessful)
                    Logger.Info("LogDownloadCompletedEvent: Success.");
                else
                    Logger.Error("LogDownloadCompletedEvent: Failed. " + response.ErrorDetails);
            },
            Logger,
            ex => { Logger.Error("LogDownloadCompletedEvent: Failed. " + ex); });
            return response;
        }

        /// <summary>
        /// Handles a DownloadFailedEventObj; a failure to record this event is logged with the
        /// repository's ErrorDetails appended.
        /// </summary>
        public Response LogDownloadFailedEvent(DownloadFailedEventObj donwloadFailedEvent)
        {
            Response response = null;

            Tryblock.Run(() =>
            {
                response = LogEvent(donwloadFailedEvent);
                if (!Properties.Settings.Default.DisableBuffer)
                {
                    return;
                }
                if (response.IsLoggingSuccessful)
                    Logger.Info("LogDownloadFailedEvent: Success.");
                else
                    Logger.Error("LogDownloadFailedEvent: Failed. " + response.ErrorDetails);
            },
            Logger,
            ex => { Logger.Error("LogDownloadFailedEvent: Failed. " + ex); });
            return response;
        }

        /// <summary>
        /// Handles an InstallationStartedEventObj; this and the next three installation methods use
        /// their own method names as log tags.
        /// </summary>
        public Response LogInstallationStarted(InstallationStartedEventObj installationStartedEvent)
        {
            Response response = null;

            Tryblock.Run(() =>
            {
                response = LogEvent(installationStartedEvent);
                if (!Properties.Settings.Default.DisableBuffer)
                {
                    return;
                }
                if (response.IsLoggingSuccessful)
                    Logger.Info("LogInstallationStarted: Success.");
                else
                    Logger.Error("LogInstallationStarted: Failed. " + response.ErrorDetails);
            },
            Logger,
            ex => { Logger.Error("LogInstallationStarted: Failed. " + ex); });
            return response;
        }

        /// <summary>
        /// Handles an InstallationCompletedEventObj; a null argument yields a failed Response with
        /// "event object not provided.".
        /// </summary>
        public Response LogInstallationCompleted(InstallationCompletedEventObj installationCompletedEvent)
        {
            Response response = null;

            Tryblock.Run(() =>
            {
                response = LogEvent(installationCompletedEvent);
                if (!Properties.Settings.Default.DisableBuffer)
                {
                    return;
                }
                if (response.IsLoggingSuccessful)
                    Logger.Info("LogInstallationCompleted: Success.");
                else
                    Logger.Error("LogInstallationCompleted: Failed. " + response.ErrorDetails);
            },
            Logger,
            ex => { Logger.Error("LogInstallationCompleted: Failed. " + ex); });
            return response;
        }

        /// <summary>
        /// Handles an InstallationFailedEventObj; an empty ApiKey or SecretKey stops it before the
        /// repository.
        /// </summary>
        public Response LogInstallationFailed(InstallationFailedEventObj installationFailedEvent)
        {
            Response response = null;

            Tryblock.Run(() =>
            {
                response = LogEvent(installationFailedEvent);
                if (!Properties.Settings.Default.DisableBuffer)
                {
                    return;
                }
                if (response.IsLoggingSuccessful)
                    Logger.Info("LogInstallationFailed: Success.");
                else
                    Logger.Error("LogInstallationFailed: Failed. " + response.ErrorDetails);
            },
            Logger,
            ex => { Logger.Error("LogInstallationFailed: Failed. " + ex); });
            return response;
        }

        /// <summary>
        /// Handles an InstallationSkippedEventObj under the log tag LogInstallationSkipped.
        /// </summary>
        public Response LogInstallationSkipped(InstallationSkippedEventObj installationSkippedEvent)
        {
            Response response = null;

            Tryblock.Run(() =>
            {
                response = LogEvent(installationSkippedEvent);
                if (!Properties.Settings.Default.DisableBuffer)
                {
                    return;
                }
                if (response.IsLoggingSuccessful)
                    Logger.Info("LogInstallationSkipped: Success.");
                else
                    Logger.Error("LogInstallationSkipped: Failed. " + response.ErrorDetails);
            },
            Logger,
            ex => { Logger.Error("LogInstallationSkipped: Failed. " + ex); });
            return response;
        }

        /// <summary>
        /// Handles a FileUploadedEventObj; this and the next two upload methods share the same
        /// validate-then-repository path.
        /// </summary>
        public Response LogFileUploaded(FileUploadedEventObj fileUploadedEvent)
        {
            Response response = null;

            Tryblock.Run(() =>
            {
                response = LogEvent(fileUploadedEvent);
                if (!Properties.Settings.Default.DisableBuffer)
                {
                    return;
                }
                if (response.IsLoggingSuccessful)
                    Logger.Info("LogFileUploaded: Success.");
                else
                    Logger.Error("LogFileUploaded: Failed. " + response.ErrorDetails);
            },
            Logger,
            ex => { Logger.Error("LogFileUploaded: Failed. " + ex); });
            return response;
        }

        /// <summary>
        /// Handles a FileUploadSkippedEventObj under the log tag LogFileUploadSkipped.
        /// </summary>
        public Response LogFileUploadSkipped(FileUploadSkippedEventObj fileUploadSkippedEvent)
        {
            Response response = null;

            Tryblock.Run(() =>
            {
                response = LogEvent(fileUploadSkippedEvent);
                if (!Properties.Settings.Default.DisableBuffer)
                {
                    return;
                }
                if (response.IsLoggingSuccessful)
                    Logger.Info("LogFileUploadSkipped: Success.");
                else
                    Logger.Error("LogFileUploadSkipped: Failed. " + response.ErrorDetails);
            },
            Logger,
            ex => { Logger.Error("LogFileUploadSkipped: Failed. " + ex); });
            return response;
        }

        /// <summary>
        /// Handles a FileUploadFailedEventObj; the Response reports whether recording succeeded,
        /// not the upload itself.
        /// </summary>
        public Response LogFileUploadFailed(FileUploadFailedEventObj fileUploadFailedEvent)
        {
            Response response = null;

            Tryblock.Run(() =>
            {
                response = LogEvent(fileUploadFailedEvent);
                if (!Properties.Settings.Default.DisableBuffer)
                {
                    return;
                }
                if (response.IsLoggingSuccessful)
                    Logger.Info("LogFileUploadFailed: Success.");
                else
                    Logger.Error("LogFileUploadFailed: Failed. " + response.ErrorDetails);
            },
            Logger,
            ex => { Logger.Error("LogFileUploadFailed: Failed. " + ex); });
            return response;
        }

        /// <summary>
        /// Handles an ApplicationStartedEventObj under the log tag LogApplicationStarted.
        /// </summary>
        public Response LogApplicationStarted(ApplicationStartedEventObj applicationStartedEvent)
        {
            Response response = null;

            Tryblock.Run(() =>
            {
                response = LogEvent(applicationStartedEvent);
                if (!Properties.Settings.Default.DisableBuffer)
                {
                    return;
                }
                if (response.IsLoggingSuccessful)
                    Logger.Info("LogApplicationStarted: Success.");
                else
                    Logger.Error("LogApplicationStarted: Failed. " + response.ErrorDetails);
            },
            Logger,
            ex => { Logger.Error("LogApplicationStarted: Failed. " + ex); });
            return response;
        }

        /// <summary>
        /// Handles an ApplicationExitedEventObj; the call completes synchronously and returns the
        /// Response.
        /// </summary>
        public Response LogApplicationExited(ApplicationExitedEventObj applicationExitEvent)
        {
            Response response = null;

            Tryblock.Run(() =>
            {
                response = LogEvent(applicationExitEvent);
                if (!Properties.Settings.Default.DisableBuffer)
                {
                    return;
                }
                if (response.IsLoggingSuccessful)
                    Logger.Info("LogApplicationExited: Success.");
                else
                    Logger.Error("LogApplicationExited: Failed. " + response.ErrorDetails);
            },
            Logger,
            ex => { Logger.Error("LogApplicationExited: Failed. " + ex); });
            return response;
        }

        /// <summary>
        /// Handles a ButtonClickEventObj under the log tag LogButtonClicked, separate from
        /// LogClickEvent's LogClickAction.
        /// </summary>
        public Response LogButtonClicked(ButtonClickEventObj buttonClickedEvent)
        {
            Response response = null;

            Tryblock.Run(() =>
            {
                response = LogEvent(buttonClickedEvent);
                if (!Properties.Settings.Default.DisableBuffer)
                {
                    return;
                }
                if (response.IsLoggingSuccessful)
                    Logger.Info("LogButtonClicked: Success.");
                else
                    Logger.Error("LogButtonClicked: Failed. " + response.ErrorDetails);
            },
            Logger,
            ex => { Logger.Error("LogButtonClicked: Failed. " + ex); });
            return response;
        }

        /// <summary>
        /// Takes an ItemClickEventObj; the log tag is LogMenuItemClicked, matching
        /// EventType.MenuItemClicked.
        /// </summary>
        public Response LogMenuItemClicked(ItemClickEventObj menuItemClickedEvent)
        {
            Response response = null;

            Tryblock.Run(() =>
            {
                response = LogEvent(menuItemClickedEvent);
                if (!Properties.Settings.Default.DisableBuffer)
                {
                    return;
                }
                if (response.IsLoggingSuccessful)
                    Logger.Info("LogMenuItemClicked: Success.");
                else
                    Logger.Error("LogMenuItemClicked: Failed. " + response.ErrorDetails);
            },
            Logger,
            ex => { Logger.Error("LogMenuItemClicked: Failed. " + ex); });
            return response;
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Returns a failed Response with a message for a null event or missing keys, and otherwise
        /// the repository's Response unchanged; it is virtual so a subclass can drop or change
        /// these checks.
        /// </summary>
        protected virtual Response LogEvent(LoggerEventObj eventObj)
        {
            // Starts as a failure, so both early exits only need to set ErrorDetails.
            var response = new Response { IsLoggingSuccessful = false };

            // A call such as LogClickEvent(null) ends here with IsLoggingSuccessful false and
            // never reaches the repository.
            if (eventObj == null)
            {
                response.ErrorDetails = "event object not provided.";
                return response;
            }

            // Both keys go in one array, so a null or empty value in either fails the check; an
            // ApiKey of "k" with a SecretKey of "" makes Any true and returns the combined message
            // below.
            if (new[] { eventObj.ApiKey, eventObj.SecretKey }.Any(s => string.IsNullOrEmpty(s)))
            {
                response.ErrorDetails = "ApiKey, SecretKey are required.";
                return response;
            }

            // Only events with both keys set get here; the repository's success flag and
            // ErrorDetails come back to the caller as they are.
            return AppTelemetryRepo.LogEvent(eventObj);
        }

        #endregion
    }
}
