/*
 * Holds the retry backoff steps, in milliseconds, for AppTelemetryRepo's timer: 60000, 300000 and
 * 1800000. IncreaseLevel maps each step to the next and returns -1 after the last; the caller
 * takes -1 as the end of backoff.
 */
namespace Torritix.Tribbles.Plugins.AppTelemetry.Repository
{
    //# Level, Interval
    //1, 1 minute
    //2, 5 minutes
    //3, 30 minutes
    //then back to Level 1
    internal static class BufferTimerInterval
    {
        public const double Level1 = 60 * 1000;
        public const double Level2 = 300 * 1000;
        public const double Level3 = 1800 * 1000;

        /// <summary>
        /// Increase level, else return -1
        /// </summary>
        /// <param name="currentLevel"></param>
        /// <returns></returns>
        public static double IncreaseLevel(double currentLevel)
        {
            // Matches by exact value, so any interval that is not a level also gives -1.
            if (currentLevel == Level1)
            {
                return Level2;
            }
            else if (currentLevel == Level2)
            {
                return Level3;
            }
            return -1;
        }
    }
}
