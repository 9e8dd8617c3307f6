/*
 * The constructor claims the mutex. The caller then checks IsFirstInstance and either starts the
 * listener or calls PassArgumentsToFirstInstance. Each pipe connection carries one message, read
 * to the end of the stream. ArgumentsReceived is raised on the listener thread, so subscribers
 * must dispatch to the UI themselves. Dispose stops the loop and releases the mutex only if this
 * instance owns it.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using LearningCenterApp.Utils.Events;

namespace LearningCenterApp.Utils.SingleInstance
{
    /// <summary>
    /// Keeps the app to one instance per session: the first instance owns a named mutex made from
    /// the id and listens on the named pipe; a later instance sends its arguments down the pipe
    /// and quits.
    /// </summary>
    public class SingleInstance : IDisposable
    {
        /// <summary>
        /// Milliseconds Connect waits for the first instance's pipe server before it throws a
        /// TimeoutException.
        /// </summary>
        private const int ConnectTimeout = 1000;
        private readonly Mutex mutex;
        private readonly bool isFirstInstance;
        private readonly string pipeName;
        private NamedPipeServerStream server;
        private bool disposed;

        public SingleInstance(Guid id, string pipeName)
        {
            this.pipeName = pipeName;
            // The "B" format gives the GUID in braces as the mutex name. isFirstInstance is true
            // only when this call created the mutex. Only then does the constructing thread own
            // it.
            mutex = new Mutex(true, id.ToString("B"), out isFirstInstance);
            LaunchTime = DateTime.Now;
        }

        public event EventHandler<GenericEventArgs<string>> ArgumentsReceived;

        public bool IsFirstInstance
        {
            get { return isFirstInstance; }
        }

        public DateTime LaunchTime { get; private set; }

        /// <summary>
        /// Starts a background thread that raises ArgumentsReceived for every message a later
        /// instance sends.
        /// </summary>
        public void ListenForArgumentsFromSuccessiveInstances()
        {
            // A background thread, so a WaitForConnection that is still waiting does not keep the
            // process alive at exit.
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public bool PassArgumentsToFirstInstance(string arguments)
        {
            try
            {
                // "." is the local machine; the Out direction pairs with the server's In.
                using (var client = new NamedPipeClientStream(".", pipeName, PipeDirection.Out))
                {
                    client.Connect(ConnectTimeout);
                    // Disposing the writer flushes it and closes the pipe, which ends the server's
                    // ReadToEnd.
                    using (var writer = new StreamWriter(client))
                    {
                        writer.Write(arguments);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // A timeout, a missing server or a pipe error all end here and return false.
                Log.LogManager.Logger.Warning("Could not pass the arguments to the first instance: {0}", ex.Message);
                return false;
            }
        }

        private void Listen()
        {
            while (!disposed)
            {
                try
                {
                    // A new server is made for each message, because one pipe instance serves one
                    // client. It is stored in the field so Dispose can close it.
                    using (server = new NamedPipeServerStream(pipeName, PipeDirection.In))
                    {
                        server.WaitForConnection();
                        string arguments = new StreamReader(server).ReadToEnd();
                        // A null event is skipped; the message is still read, then dropped.
                        ArgumentsReceived?.Invoke(this, new GenericEventArgs<string>(arguments));
                    }
                }
                catch (Exception ex)
                {
                    // After Dispose closes the server, WaitForConnection throws as expected and
                    // nothing is logged; any exception ends the loop for good.
                    if (!disposed)
                    {
                        Log.LogManager.Logger.Error("The argument listener stopped: {0}", ex.Message);
                    }
                    return;
                }
            }
        }

        public void Dispose()
        {
            disposed = true;
            // Closing the server breaks a pending WaitForConnection so Listen can return.
            server?.Dispose();
            if (isFirstInstance)
            {
                // ReleaseMutex has to run on the owning thread, the one that ran the constructor.
                mutex.ReleaseMutex();
            }
            mutex.Dispose();
        }
    }
}
