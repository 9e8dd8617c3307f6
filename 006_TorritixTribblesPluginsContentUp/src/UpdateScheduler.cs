using System;
using System.Threading;
using Torritix.Tribbles.ContentUpdate.Common;
using Torritix.Tribbles.Plugins.ContentUpdate.Properties;
using Torritix.Tribbles.Plugins.ContentUpdate.Repositories;

namespace Torritix.Tribbles.Plugins.ContentUpdate
{
    /// <summary>
    /// The timed update cycle: every UpdateCheckInterval seconds (the first wait shortened by the time since the last
    /// check) it runs the stages from the one the dispatcher chooses for the repository's status until a stage
    /// returns none, then records the check time. While the application is logged in, downloaded content is not
    /// applied (the application reads the repository); logging out without updating the application runs a cycle
    /// at once, which applies it.
    /// </summary>
    internal sealed class UpdateScheduler : ITaskScheduler, IDisposable
    {
        private static readonly Lazy<UpdateScheduler> instance = new Lazy<UpdateScheduler>(() => new UpdateScheduler());

        private readonly ContentUpdateRepository repository = new ContentUpdateRepository();
        private readonly IProcessDispatcher dispatcher = new ProcessDispatcher();
        private readonly AutoResetEvent wakeUp = new AutoResetEvent(false);
        private volatile bool stopped;
        private volatile bool loggedIn;
        private volatile IProcess current;
        private long elapsedTimeSeconds;

        internal static UpdateScheduler Instance
        {
            get { return instance.Value; }
        }

        public UpdatingStatusEnum UpdateStatus
        {
            get { return repository.UpdateStatus; }
        }

        public long ElapsedTimeSeconds
        {
            set { elapsedTimeSeconds = value; }
        }

        public void Start()
        {
            long wait = Math.Max(0, Settings.Default.UpdateCheckInterval - elapsedTimeSeconds);
            while (!stopped)
            {
                wakeUp.WaitOne(TimeSpan.FromSeconds(wait));
                if (stopped)
                {
                    break;
                }
                RunCycle();
                PluginUtils.ServiceCheckTimeTicks = DateTime.Now.Ticks;
                wait = Settings.Default.UpdateCheckInterval;
            }
        }

        public void Stop()
        {
            stopped = true;
            wakeUp.Set();
            var process = current;
            if (process != null)
            {
                process.Cancel();
            }
        }

        public void Login()
        {
            loggedIn = true;
            PluginContext.Logger.Info("The application logged in.");
        }

        public void Logout(bool updatingApplication)
        {
            loggedIn = false;
            PluginContext.Logger.Info("The application logged out (updating itself: {0}).", updatingApplication);
            if (!updatingApplication)
            {
                wakeUp.Set();
            }
        }

        public void Dispose()
        {
            wakeUp.Close();
        }

        private void RunCycle()
        {
            try
            {
                var process = dispatcher.CreateProcess(repository.UpdateStatus);
                while (process != null && !stopped)
                {
                    if (loggedIn && process is ApplyUpdateProcess)
                    {
                        PluginContext.Logger.Info("The application is running: the update is applied after it logs out.");
                        break;
                    }
                    current = process;
                    process = process.Execute(repository);
                }
            }
            catch (Exception ex)
            {
                PluginContext.Logger.Error(ex);
            }
            finally
            {
                current = null;
            }
            PluginContext.Logger.Info("The update check ended with the status {0}.", repository.UpdateStatus);
        }
    }
}
