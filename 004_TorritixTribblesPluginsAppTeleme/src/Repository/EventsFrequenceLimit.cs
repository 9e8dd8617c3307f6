/*
 * Counts recent calls to stop event storms. RunWithThreshold keeps the timestamps of accepted
 * calls. Once 20 of them fall within 5 seconds, or 200 within 30 minutes, it sets a flag that
 * blocks every later call for the rest of the process.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Torritix.Tribbles.Plugins.AppTelemetry.Repository
{
    /// <summary>
    /// This is a singleton to track the event frequency, It will Track the last 300 events' frequency and event occurrence period.
    /// </summary>
    public class EventsFrequenceLimit 
    {
        //Detector rule 1:
        //If > 20 events in last 5 seconds
        private const int Last5SecThreshold = 20;

        //Detector rule 2:(flag the Event, Use this for each piece of code running on a cron job)
        //If > 200 events in last 30 minutes
        private const int Last30MinThreshold = 200;

        private const int QUEUE_MAX = 300;

        private static readonly List<DateTime> eventsTimestamp = new List<DateTime>();

        public static readonly EventsFrequenceLimit Default = new EventsFrequenceLimit();
        private static object sync = new Object();

        /// <summary>
        /// Counts the stored timestamps younger than the span, measured against local DateTime.Now.
        /// </summary>
        private Func<TimeSpan, int> EventCountPerTimeSpan = new Func<TimeSpan, int>(ts =>
                    {
                        return eventsTimestamp.Where(t => DateTime.Now - t < ts).Count();
                    });

        /// <summary>
        /// Static and never cleared in this code. Once it is set, no action runs again, and
        /// hitThresholdAction runs only on the call that trips it.
        /// </summary>
        static volatile bool overFlow = false;
        /// <summary>
        /// Run the action for events without threshold.
        /// </summary>
        /// <param name="action"></param>
        /// <param name="hitThresholdAction"></param>
        public void RunWithThreshold(Action action, Action hitThresholdAction = null)
        {
            if (overFlow)
            {
                return;
            }

            lock (sync)
            {
                // A caller that waited for the lock while the limit tripped is refused too.
                if (overFlow)
                {
                    return;
                }

                int last5secsCount = EventCountPerTimeSpan(TimeSpan.FromSeconds(5));
                int last30minsCount = EventCountPerTimeSpan(TimeSpan.FromMinutes(30));
                // Counts are taken before this call is recorded, so 20 calls inside 5 seconds pass
                // and the 21st trips the limit.
                if (last5secsCount >= Last5SecThreshold || last30minsCount >= Last30MinThreshold)
                {
                    overFlow = true;
                    if (hitThresholdAction != null)
                    {
                        hitThresholdAction();
                    }
                    eventsTimestamp.Clear();
                    return;
                }
                eventsTimestamp.Add(DateTime.Now);

                if (action != null)
                {
                    // The action runs inside the lock, so the actions of concurrent callers run
                    // one at a time.
                    action();
                }

                // Only the newest 300 timestamps are kept, which is enough for the
                // 200-in-30-minutes rule.
                if (eventsTimestamp.Count > QUEUE_MAX)
                {
                    eventsTimestamp.RemoveAt(0);
                }
            }
        }

        public int QueueCount()
        {
            return eventsTimestamp.Count;
        }

    }
}
