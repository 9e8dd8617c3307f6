/*
 * Holds queued events in a process-wide ConcurrentQueue for AppTelemetryRepo's worker, which peeks
 * the head, sends it and dequeues it only when done. BufferEvents accepts new events until the
 * queue holds BufferSize() items. The export and import methods save the whole queue to a file at
 * exit and reload it at the next start. Whether buffering is used at all comes from the
 * DisableBuffer setting, read through IsBuffered.
 */
using System.Collections.Concurrent;
using Torritix.Client.Framework;
using Torritix.Tribbles.Common.Logging;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using Torritix.Tribbles.Plugins.AppTelemetry.Properties;

namespace Torritix.Tribbles.Plugins.AppTelemetry.Repository
{
    public static class EventBuffer
    {
        static ILog Logger { get { return Plugin.Instance.Log; } }

        /// <summary>
        /// The BufferSize setting is used only when it lies between 1 and 1000 inclusive; otherwise
        /// the size is 250. For example, 0 and 5000 both give 250.
        /// </summary>
        private const int defaultBufferSize = 250;  //store maximal <BufferSize> events in queue
        private const int defaultMinBufferSize = 1;
        private const int defaultMaxBufferSize = 1000;
        private const bool defaultBufferedStatus = true;
        /// <summary>
        /// 0 is outside the valid range, so the first BufferSize() call loads the setting; the
        /// cached value is kept after that.
        /// </summary>
        private static int bufferSize = 0;
        /// <summary>
        /// Once DisableBuffer is seen as true this becomes false, and nothing here sets it back,
        /// even if the setting changes later.
        /// </summary>
        private static bool buffered = true;
        private static ConcurrentQueue<RepoEventObj> eventQueue = new ConcurrentQueue<RepoEventObj>();

        public static bool IsBuffered()
        {
            return GetBufferedStatus();
        }
        
        // Get buffer size from Config                
        public static int BufferSize()
        {
            if (!IsBufferSizeValid(bufferSize))
                bufferSize = GetBufferSize();

            return bufferSize;
        }

        static bool GetBufferedStatus()
        {
            if (Settings.Default.DisableBuffer == true)
            {
                buffered = false;
                Logger.Info("Buffered is disabled.");
            }
            return buffered;
        }

        static int GetBufferSize()
        {
            var size = Settings.Default.BufferSize;
            if (!IsBufferSizeValid(size))
            {
                size = defaultBufferSize;
            }
            return size;
        }

        static bool IsBufferSizeValid(int bufferSize)
        {
            if (bufferSize < defaultMinBufferSize || bufferSize > defaultMaxBufferSize)
                return false;
            return true;
        }

        public static bool BufferEvents(RepoEventObj repoEventObj)
        {
            var result = false;
            Tryblock.Run(() =>
            {
                // Limit the Queue size to <BufferSize>
                if (eventQueue.Count < BufferSize())
                {
                    Logger.Debug("New event put into queue - {0}.", repoEventObj.EventType.ToString());
                    eventQueue.Enqueue(repoEventObj);
                    result = true;
                }
            });
            return result;
        }

        public static bool IsBufferEmpty()
        {
            return eventQueue.Count == 0;
        }

        /// <summary>
        /// Get first event from queue without removing it.
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public static bool TryPeekBuffer(out RepoEventObj result)
        {
            return eventQueue.TryPeek(out result); // It's FIFO.
        }
        /// <summary>
        /// Get rid of first item from queue and return it.
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public static bool TryPopBuffer(out RepoEventObj result)
        {
            return eventQueue.TryDequeue(out result); // It's FIFO.
        }

        #region Serialize/DeSerialize from/to Local Path

        public static bool ImportBufferFromLocalFileSystemCache(string path)
        {
            var result = false;
            Tryblock.Run(() =>
            {
                Logger.Debug("buffered file path: " + path);
                // A missing or empty file is not an error: nothing is loaded and the result is
                // still true.
                if (File.Exists(path) && (new System.IO.FileInfo(path)).Length != 0)
                {
                    var repoEventList = Plugin.Instance.LoadDataFromFile<List<RepoEventObj>>(path);
                    // The file is deleted right after loading, before the events are queued.
                    File.Delete(path);

                    // Imported events are not checked against BufferSize(). They can fill the
                    // queue, so that BufferEvents rejects new events until the worker drains it.
                    foreach (var eventObj in repoEventList)
                        eventQueue.Enqueue(eventObj);

                    Logger.Info("Imported event(s) from cache: {0}", eventQueue.Count);
                }
                result = true;
            },
            Logger,
            ex =>
            {
                Logger.Debug("Load local cache failed. Error msg = " + ex.Message);
            });
            return result;
        }

        public static bool ExportBufferToLocalFileSystemCache(string path)
        {
            var result = false;
            Logger.Debug("Buffer file path: " + path);
            Tryblock.Run(() =>
            {
                // Saves a snapshot of the queue, then removes the saved events from it; one buffered
                // meanwhile stays. If saving throws, the rest of this block is skipped, so the queue
                // is kept and result stays false.
                var saved = eventQueue.ToList();
                Plugin.Instance.SaveDataToFile(saved, path);
                Logger.Info("Export {0} event(s) to local file system cache. ", saved.Count);

                foreach (var savedEvent in saved)
                {
                    RepoEventObj repoEventObj;
                    eventQueue.TryDequeue(out repoEventObj);
                }
                result = true;
            });
            return result;
        }
        #endregion

    }

}
