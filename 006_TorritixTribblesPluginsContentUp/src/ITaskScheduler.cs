namespace Torritix.Tribbles.Plugins.ContentUpdate
{
    internal interface ITaskScheduler
    {
        /// <summary>Seconds since the last update check ended, taken off the first wait.</summary>
        long ElapsedTimeSeconds { set; }

        /// <summary>Runs the timed update cycle until Stop.</summary>
        void Start();

        void Stop();
    }
}
