/*
 * Sends app telemetry events without blocking the caller. Each public AddTelemetry overload
 * filters its input and queues the work with Task.Factory.StartNew, so separate events may arrive
 * in any order. ProcessTask creates a new AlbedexAppTelemetryUtility per event and calls the
 * method matching the event type. It writes the returned Response to the debug log through
 * LogAppTelemetryEvent. Exceptions from that call are logged as errors through LogManager.Logger
 * with the event type and message.
 */
using System.Threading.Tasks;
using Torritix.Client.Framework;
using Torritix.Tribbles.Plugins.AppTelemetry.Contracts;
using LearningCenterApp.Constants;
using LearningCenterApp.Enum;
using LearningCenterApp.Repositories.AppTelemetry;
using LearningCenterApp.Utils.Log;

namespace LearningCenterApp.Utils
{
    /// <summary>
    /// The helper class of app telemetry
    /// </summary>
    public class TelemetryHelper
    {
        /// <summary>
        /// Send a click event telemetry for the given item
        /// </summary>
        /// <param name="clickItemName">The clicked item name</param>
        public static void AddTelemetry(string clickItemName, string itemName = "")
        {
            // A null or empty clickItemName sends nothing; itemName becomes the event data and
            // defaults to an empty string.
            Task.Factory.StartNew(() =>
           {
               if (string.IsNullOrEmpty(clickItemName))
               {
                   return;
               }

               ProcessTask(AppTelemetryEventObjEnum.ClickEventObj, clickItemName, itemName);
           });
        }

        /// <summary>
        /// Send telemetry with the given eventItemInfo
        /// </summary>
        /// <param name="eventItemInfo">The event item info</param>
        public static void AddTelemetry(string eventItemInfo, AppTelemetryEventObjEnum eventType)
        {
            Task.Factory.StartNew(() =>
            {

                // When no info is given, only a heartbeat is sent and every other type is dropped.
                if (string.IsNullOrEmpty(eventItemInfo))
                {
                    if (eventType == AppTelemetryEventObjEnum.HeartBeatEventObj)
                    {
                        ProcessTask(AppTelemetryEventObjEnum.HeartBeatEventObj, null, null);
                    }
                    return;
                }
                // Click and custom events send the info as both name and data. Any other type with
                // non-empty info, heartbeat included, is dropped.
                switch (eventType)
                {
                    case AppTelemetryEventObjEnum.ClickEventObj:
                        ProcessTask(AppTelemetryEventObjEnum.ClickEventObj, eventItemInfo, eventItemInfo);
                        break;
                    case AppTelemetryEventObjEnum.CustomEventObj:
                        ProcessTask(AppTelemetryEventObjEnum.CustomEventObj, eventItemInfo, eventItemInfo);
                        break;
                    default:
                        break;
                }
            });
        }

        /// <summary>
        /// Send telemetry with the given eventItemInfo
        /// </summary>
        /// <param name="eventItemInfo">The event item info</param>
        public static void AddTelemetry(string eventItemInfo, string eventItemInfoTwo, AppTelemetryEventObjEnum eventType)
        {
            Task.Factory.StartNew(() =>
            {

                // Input counts as empty only when both strings are null or empty. In that case
                // only heartbeat and application-started events go out, since they carry no data.
                if (string.IsNullOrEmpty(eventItemInfo) && string.IsNullOrEmpty(eventItemInfoTwo))
                {
                    if (eventType == AppTelemetryEventObjEnum.HeartBeatEventObj)
                    {
                        ProcessTask(AppTelemetryEventObjEnum.HeartBeatEventObj, null, null);
                    }
                    
                    if (eventType == AppTelemetryEventObjEnum.ApplicationStartedObj)
                    {
                        ProcessTask(AppTelemetryEventObjEnum.ApplicationStartedObj, null, null);
                    }
                    return;
                }
                // Application-exited needs at least one non-empty string. Heartbeat or
                // application-started with data reaches the default branch and sends nothing.
                switch (eventType)
                {
                    case AppTelemetryEventObjEnum.ClickEventObj:
                        ProcessTask(AppTelemetryEventObjEnum.ClickEventObj, eventItemInfo, eventItemInfoTwo);
                        break;
                    case AppTelemetryEventObjEnum.CustomEventObj:
                        ProcessTask(AppTelemetryEventObjEnum.CustomEventObj, eventItemInfo, eventItemInfoTwo);
                        break;
                    case AppTelemetryEventObjEnum.ApplicationExitedObj:
                        ProcessTask(AppTelemetryEventObjEnum.ApplicationExitedObj, eventItemInfo, eventItemInfoTwo);
                        break;
                    default:
                        break;
                }
            });
        }

        /// <summary>
        /// Resolves to the click overload with empty item data, so this call also runs on a
        /// background task.
        /// </summary>
        public static void AddTelemetryDirectly(string clickItemName)
        {
            AddTelemetry(clickItemName, "");
        }
        private static void ProcessTask(AppTelemetryEventObjEnum type, string name, string data)
        {
            Tryblock.Run(() =>
            {
                AlbedexAppTelemetryUtility appTelemetryUtility = new AlbedexAppTelemetryUtility();
                switch (type)
                {
                    case AppTelemetryEventObjEnum.ClickEventObj:
                        Response clickRes = appTelemetryUtility.LogClickEvent(name, data);
                        LogAppTelemetryEvent("Click Event", name, data, clickRes);
                        break;
                    case AppTelemetryEventObjEnum.CustomEventObj:
                        Response cusRes = appTelemetryUtility.LogCustomEvent(name, data);
                        LogAppTelemetryEvent("Custom Event", name, data, cusRes);
                        break;
                    // Heartbeat and application-started calls ignore name and data.
                    case AppTelemetryEventObjEnum.HeartBeatEventObj:
                        Response res = appTelemetryUtility.LogHeartbeatEvent();
                        LogAppTelemetryEvent("Heart beat", res);
                        break;
                    case AppTelemetryEventObjEnum.ApplicationStartedObj:
                        Response startRes = appTelemetryUtility.LogAppStartEvent();
                        LogAppTelemetryEvent("Application Started", startRes);
                        break;
                    case AppTelemetryEventObjEnum.ApplicationExitedObj:
                        Response response = appTelemetryUtility.LogAppEndEvent(name, data);
                        LogAppTelemetryEvent("Application Exited", name, data, response);
                        break;
                    default:
                        break;
                }
            }
            , LogManager.Logger, ex => LogManager.Logger.Error(string.Format("Call AppTelemetry {0} error, exception is {1}", type, ex.Message)));
        }

        /// <summary>
        /// Logs, at debug level with a [UI] prefix, whether the service reported success, along
        /// with its error details.
        /// </summary>
        private static void LogAppTelemetryEvent(string eventName, Response response)
        {
            Tryblock.Run(() =>
            {
                LogManager.Logger.Debug(string.Format("[UI] {0},Response:{1},Error detail:{2}",
                        eventName,
                        response.IsLoggingSuccessful ? "Success" : "Fail",
                        response.ErrorDetails));
            });
        }

        /// <summary>
        /// Works like the overload above but also includes the event property and data. For
        /// example, a click on Home logs "[UI] Click Event Home Home, Response : Success, Error
        /// detail : " followed by the details.
        /// </summary>
        private static void LogAppTelemetryEvent(string eventName, string eventProperty, string data, Response response)
        {
            Tryblock.Run(() =>
            {
                LogManager.Logger.Debug(
                    string.Format("[UI] {0} {1} {2}, Response : {3}, Error detail : {4}", eventName, eventProperty,
                        data,
                        response.IsLoggingSuccessful ? "Success" : "Fail",
                        response.ErrorDetails));
            });
        }
    }
}
