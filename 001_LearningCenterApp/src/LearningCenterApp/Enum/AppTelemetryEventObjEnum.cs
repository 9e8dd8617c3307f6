/*
 * Kinds of telemetry event object with explicit values from 0 to 8. Keep these numbers fixed if
 * they are stored or sent.
 */
namespace LearningCenterApp.Enum
{
    public enum AppTelemetryEventObjEnum
    {
        DefaultEventObj = 0,
        ClickEventObj = 1,
        CustomEventObj = 2,
        HeartBeatEventObj = 3,
        LoginEventObj = 4,
        NavigationEventObj = 5,
        NotificationEventObj = 6,
        ApplicationStartedObj = 7,
        ApplicationExitedObj = 8,
    }
}
