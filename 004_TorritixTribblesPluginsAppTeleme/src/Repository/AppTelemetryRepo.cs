/*
 * Sends usage events to the DAWS web service, either directly on the caller's thread or, with
 * buffering on, through a queue that a background task drains in order. LogEvent passes each event
 * through the frequency limit to LogEventInternal, which queues it and signals queueNotifier.
 * DrainBufferAtBackground then wakes, sends the head event and removes it only on success or on an
 * Unauthorized or BadRequest failure. Other failures arm bufferTimer, whose ticks signal the
 * worker to retry with growing delays. Init must run before buffered LogEvent calls, since it
 * creates the notifier, timer and worker; Exit saves unsent events for the next Init.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Net;
using System.Globalization;
using System.Collections.Specialized;
using System.Threading;
using System.Timers;
using System.Collections.Generic;
using System.IO;
using Torritix.Client.Framework;
using Torritix.Tribbles.Common.Logging;
using System.Collections.Concurrent;
using Torritix.Tribbles.Common;
using Torritix.Tribbles.Plugins.AppTelemetry.Constants;
using Torritix.Tribbles.Plugins.AppTelemetry.Contracts;
using Torritix.Tribbles.Plugins.SystemInfo;
using Torritix.Tribbles.Plugins.AppTelemetry.Properties;
using System.Threading.Tasks;

namespace Torritix.Tribbles.Plugins.AppTelemetry.Repository
{
    public static class AppTelemetryRepo
    {
        static ILog Logger { get { return Plugin.Instance.Log; } }

        /// <summary>
        /// Path of the file that keeps unsent events between runs: the common application data
        /// folder, then the plugin's company name, then its service name, then aptvent.dat.
        /// ExpandEnvironmentVariables replaces any %NAME% tokens those names contain.
        /// </summary>
        static string LocalBufferFile
        {
            get
            {
                var dataFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                                                            Plugin.Instance.CompanyName);

                return Environment.ExpandEnvironmentVariables(string.Format(@"{0}\{1}\aptvent.dat", dataFilePath, Plugin.Instance.ServiceName));
            }
        }

        #region Thread

        /// <summary>
        /// Request header names: the first carries the string built by GetDeviceInfoHeader, the
        /// second the event's API key.
        /// </summary>
        private static readonly string DawsDeviceInfoHeaderName = "X-Torritix-DeviceInfo";
        private static readonly string DawsApiKeyHeaderName = "X-Torritix-DawsApiKey";

        /// <summary>
        /// Drives the retry backoff. Init creates it, DrainBufferAtBackground wires it to
        /// OnTimedEvent, and it stays enabled only while the head event keeps failing. Its Interval
        /// holds the current backoff level.
        /// </summary>
        private static System.Timers.Timer bufferTimer = null;

        /// <summary>
        /// Exit cancels this, but the worker checks the token only after each wake-up.
        /// </summary>
        private static CancellationTokenSource tokenSource;
        /// <summary>
        /// WaitForDeviceHeaderReady sets this once every header value is filled.
        /// CreateDawsRequestImpl then reads it for each request. Until then it is null.
        /// </summary>
        private static string deviceHeader = null;

        // Notifies the background worker that there is work to do.
        private static AutoResetEvent queueNotifier = null;

        #endregion

        /// <summary>
        /// Logs the chosen endpoint, then, only when buffering is on, builds the worker state in a
        /// fixed order. queueNotifier and bufferTimer must exist before the worker task starts,
        /// because DrainBufferAtBackground subscribes to the timer and waits on the event at once.
        /// With buffering off nothing is created, and LogEventInternal sends directly instead.
        /// </summary>
        internal static void Init()
        {
            // Passing true logs the endpoint choice at Info level once at startup; later calls log
            // it at Debug.
            GetLogEventUrlBase(true);

            if (EventBuffer.IsBuffered())
            {
                Tryblock.Run(() =>
                {
                    Logger.Info("Buffering: On");
                    // 1. Log buffer size.
                    var buffeSize = EventBuffer.BufferSize();
                    Logger.Info("Buffer: " + buffeSize);

                    // Initialize a AutoResetEvent notifier instance
                    queueNotifier = new AutoResetEvent(false);

                    // 2.1 Load local cache to buffer queue to ensure no event will lose under error conditions.
                    EventBuffer.ImportBufferFromLocalFileSystemCache(LocalBufferFile);

                    // 4. Start main work thread.
                    tokenSource = new CancellationTokenSource();
                    bufferTimer = new System.Timers.Timer();

                    // The token stops the task only if it is cancelled before the task starts;
                    // once running, the loop checks the token itself.
                    Task.Factory.StartNew(() => DrainBufferAtBackground(), tokenSource.Token);

                    // Check whether device header is ready for sending event
                    Task.Run(() => WaitForDeviceHeaderReady()).ContinueWith((t) => queueNotifier.Set());
                });
            }
            else
            {
                Logger.Info("Buffering: Off");
            }
        }

        /// <summary>
        /// Polls every 30 seconds until GetDeviceInfoHeader returns a header with no empty value.
        /// Every pair but the last ends in ';', so '=;' catches an empty value in the middle and a
        /// trailing '=' catches an empty pid. For example, 'st=ABC;pn=;...' keeps waiting, while a
        /// fully filled string is stored in deviceHeader.
        /// </summary>
        static void WaitForDeviceHeaderReady()
        {
            string devInfo = String.Empty;
            while (String.IsNullOrEmpty(deviceHeader))
            {
                devInfo = GetDeviceInfoHeader();
                if (String.IsNullOrEmpty(devInfo) || devInfo.Contains("=;") || devInfo.EndsWith("="))
                {
                    Logger.Info("Device header is not ready for DAWS event yet.");
                    Logger.Debug("Device header:{0}", devInfo);
                    Thread.Sleep(30000);
                }
                else
                {
                    Logger.Info("Device header is ready for DAWS event.");
                    deviceHeader = devInfo;
                    break;
                }
            }
        }

        /// <summary>
        /// Exports only when the queue holds events, so an empty queue writes no file. The export
        /// also empties the queue.
        /// </summary>
        internal static void Exit()
        {
            Tryblock.Run(() =>
            {
                // 8.1 Backup bufferred events, if any.
                if (false == EventBuffer.IsBufferEmpty())
                {
                    EventBuffer.ExportBufferToLocalFileSystemCache(LocalBufferFile);
                }

                if (bufferTimer != null)
                    bufferTimer.Dispose();

                if (tokenSource != null)
                    tokenSource.Cancel();

                // Wakes the worker so that it sees the cancellation and ends.
                if (queueNotifier != null)
                    queueNotifier.Set();
            });
        }

        /// <summary>
        /// Runs on the worker task for the plugin's lifetime and sends queued events from the head
        /// in order. An event leaves the queue only on success or on a rejection that
        /// RemoveEventByRepsonse accepts, so a failing event holds back every event behind it.
        /// </summary>
        internal static void DrainBufferAtBackground()
        {
            bufferTimer.Elapsed += new ElapsedEventHandler(OnTimedEvent);
            bufferTimer.Interval = BufferTimerInterval.Level1;     // 1 min
            // Starts disabled; only a failed send arms it.
            bufferTimer.Enabled = false;
            while (true)
            {
                // 5. Hang until we get a notification to do some work.
                queueNotifier.WaitOne();

                if (tokenSource.Token.IsCancellationRequested)
                    return;

                // Events wait until the device header is ready; its readiness check signals once it is.
                if (String.IsNullOrEmpty(deviceHeader))
                    continue;

                // Keep checking to see if any event queued.
                RepoEventObj repoEventObj;
                // Peek rather than dequeue, so the event stays at the head until its outcome is
                // known.
                while (EventBuffer.TryPeekBuffer(out repoEventObj)) // It's FIFO.
                {
                    var response = LogEventImplementWithImpersonate(repoEventObj);
                    if (response.IsLoggingSuccessful)
                    {
                        Logger.Info("Log{0}: Success.", repoEventObj.EventType.ToString());

                        RepoEventObj re;
                        EventBuffer.TryPopBuffer(out re);

                        // Any success ends a backoff, so the next failure starts again at Level1.
                        bufferTimer.Enabled = false;
                    }
                    else  // If error got returned, unscessful to Daws, push to local file system cache
                    {
                        Logger.Error("Log{0}: Failed. {1}", repoEventObj.EventType.ToString(), response.ErrorDetails);
                        // Unauthorized and BadRequest failures drop the event at once; every other
                        // failure keeps it for a retry.
                        if (RemoveEventByRepsonse(response))
                        {
                            RepoEventObj re;
                            EventBuffer.TryPopBuffer(out re);
                        }
                        else
                        {                            
                            // Backoff trace: the first failure arms the timer at 60 s. If the
                            // retry that its tick brings fails, the interval goes to 300 s, then
                            // to 1800 s. A failure at 1800 s makes IncreaseLevel return -1, so the
                            // timer is turned off and the event waits for the next Set from a new
                            // LogEvent call.
                            if (bufferTimer.Enabled)
                            {
                                var biInterval = BufferTimerInterval.IncreaseLevel(bufferTimer.Interval);
                                if (biInterval != -1)
                                {
                                    Logger.Debug("Backoff Interval increased to: " + biInterval / 1000 + " seconds");
                                    bufferTimer.Interval = biInterval;
                                    break;
                                }
                                Logger.Debug("Backoff expired.");
                                bufferTimer.Enabled = false;
                            }
                            else
                            {
                                Logger.Debug("Starting backing off.");
                                bufferTimer.Interval = BufferTimerInterval.Level1;
                                bufferTimer.Enabled = true;
                            }

                            // Leaving the inner loop keeps the event at the head and returns to
                            // WaitOne until the timer or a new event signals.
                            break;
                        }
                    }
                } // while TryPeek()
            } // while (true)
        } // DrainBufferAtBackground()


        /// <summary>
        /// Returns true when ErrorDetails starts with the enum name "Unauthorized" or "BadRequest",
        /// compared case-sensitively. For example, details beginning "BadRequest" give true and the
        /// event is dropped, while "Unknown Exception - ..." gives false and the event is retried.
        /// </summary>
        static bool RemoveEventByRepsonse(Response response)
        {
            if (null != response && !response.IsLoggingSuccessful)
            {
                var errorDetails = response.ErrorDetails;
                var removeCodes = new List<string>();
                removeCodes.Add(HttpStatusCode.Unauthorized.ToString());
                removeCodes.Add(HttpStatusCode.BadRequest.ToString());
                var comparison = StringComparison.InvariantCulture;
                if (removeCodes.Exists(e => errorDetails.StartsWith(e, comparison)))
                {
                    Logger.Info("Removed event from Buffer. ErrorDetails = " + errorDetails);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks, in order, that a service tag exists, that the DisableTelemetry setting is off
        /// and that the event adapts to a RepoEventObj. Then it sends the event directly or queues
        /// it, depending on IsBuffered.
        /// </summary>
        static Response LogEventInternal(LoggerEventObj loggerEventObj)
        {
            if (string.IsNullOrEmpty(Torritix.Tribbles.Plugins.SystemInfo.SystemInfoRepository.GetSummary.ServiceTag))
            {
                Logger.Error("ServiceTag is null.");
                return new Response()
                {
                    IsLoggingSuccessful = false,
                    ErrorDetails = "Can not retrieve service tag from system."
                };
            }
            if (Settings.Default.DisableTelemetry)
            {
                return new Response()
                {
                    IsLoggingSuccessful = false,
                    ErrorDetails = Resources.DisableTelemetryMessage
                };
            }

            RepoEventObj repoEventObj = AppTelemetryAdapters.AdaptLoggerEventObj(loggerEventObj);
            if (repoEventObj == null)      //Event object invalid return.
            {
                return new Response()
                {
                    IsLoggingSuccessful = false,
                    ErrorDetails = Resources.EventObjectInvalidMessage
                };
            }

            if (false == EventBuffer.IsBuffered())
            {
                // Unbuffered: the caller waits for the HTTP send and gets its real result.
                return LogEventImplementWithImpersonate(repoEventObj);
            }
            else //if EventBuffer.IsBuffered()
            {
                // Buffered: success here means queued, not delivered. The delivery result is only
                // logged later by the worker.
                if (EventBuffer.BufferEvents(repoEventObj))
                {
                    // Notify we have done our work.
                    queueNotifier.Set();
                    return new Response()
                    {
                        IsLoggingSuccessful = true,
                        ErrorDetails = String.Empty
                    };
                }
                else //cannot buffer to queue or file.
                {
                    return new Response()
                    {
                        IsLoggingSuccessful = false,
                        ErrorDetails = Resources.BufferingErrorMessage
                    };
                }
            }
        }

        /// <summary>
        /// Public entry point. It returns a failure at once while TelemetryOn is false; otherwise
        /// it runs LogEventInternal under the frequency limit.
        /// </summary>
        public static Response LogEvent(LoggerEventObj loggerEventObj)
        {
            if (!Plugin.Instance.TelemetryOn)
            {
                return new Response()
                {
                    IsLoggingSuccessful = false,
                    ErrorDetails = "Telemetry is disabled."
                };
            }

            // Starts as a default Response. Once the limit has tripped, RunWithThreshold skips the
            // action and this object is returned unchanged.
            var response = new Response();

            // The action runs inside the limiter's lock, so in unbuffered mode every HTTP send is
            // serialized across all LogEvent callers.
            EventsFrequenceLimit.Default.RunWithThreshold(() =>
                {
                    response = LogEventInternal(loggerEventObj);
                },
            () =>
                {
                    Logger.Info("Too many event sent, will ignore following events until service restart.");
                });

            return response;
        }

        /// <summary>
        /// Does one synchronous send of the event and maps the outcome to a Response. Both the
        /// direct path and the worker's retries use it.
        /// </summary>
        static Response LogEventImplementWithImpersonate(RepoEventObj repoEventObj)
        {
            Logger.Debug("Log event: Entered.");
            // Defaults to a failure carrying EventObjectInvalidMessage. It is replaced only for an
            // OK response or a WebException, so any other status that GetResponse returns without
            // throwing keeps this default.
            var reponse = new Response();
            reponse.IsLoggingSuccessful = false;
            reponse.ErrorDetails = Resources.EventObjectInvalidMessage;

            string responseStatusCode = string.Empty;

            if (repoEventObj == null)      //Event object invalid return.
            {
                Logger.Debug("Log event: Exited. Event object is null.");
                return reponse;
            }

            // 3.2 Prepare the QueryString
            NameValueCollection queryStringParameters = new NameValueCollection();
            // A new collection is built for every call, so the ts and hmac that
            // CreateDawsRequestImpl adds never pile up across retries. Every field is included
            // even when empty, and all of them are signed.
            queryStringParameters.Add("eventTypeName", repoEventObj.EventType.ToString());
            // DateTime.ToString() here uses the current culture's format.
            queryStringParameters.Add("eventDateTime", repoEventObj.EventDateTime.ToString());

            queryStringParameters.Add("appVersion", repoEventObj.AppVersion ?? string.Empty);
            queryStringParameters.Add("url", repoEventObj.Url ?? string.Empty);
            queryStringParameters.Add("filename", repoEventObj.Filename ?? string.Empty);
            queryStringParameters.Add("fileVersion", repoEventObj.FileVersion ?? string.Empty);
            queryStringParameters.Add("fileSize", repoEventObj.FileSize.ToString() ?? string.Empty);
            queryStringParameters.Add("exitCode", repoEventObj.ExitCode.ToString() ?? string.Empty);
            queryStringParameters.Add("itemName", repoEventObj.ItemName ?? string.Empty);
            queryStringParameters.Add("additionalData1", repoEventObj.AdditionalData1 ?? string.Empty);
            queryStringParameters.Add("additionalData2", repoEventObj.AdditionalData2 ?? string.Empty);
            queryStringParameters.Add("eventTrackingCode", repoEventObj.EventTrackingCode ?? string.Empty);

            // Resolved again on every send.
            var strBaseUrl = GetLogEventUrlBase();
            Logger.Debug("Log event-EventType:" + repoEventObj.EventType.ToString() + " ItemName:" + repoEventObj.ItemName
                            + " additionalData1" + repoEventObj.AdditionalData1 + "additionalData2" + repoEventObj.AdditionalData2);
            Tryblock.Run(() =>
            {
                // 3.3 Prepare the request 
                HttpWebRequest request = CreateDawsRequestImpl(strBaseUrl, queryStringParameters, repoEventObj.ApiKey, repoEventObj.SecretKey);
                if (request == null)
                {
                    Logger.Debug("Log event: Exited. DAWS request is null.");
                    return;
                }

                HttpWebResponse response = null;
                // GetResponse throws WebException for error statuses; the handler below turns it
                // into a Response built from webEx.Response.
                Impersonator.RunImpersonated(() =>
                {
                    response = (HttpWebResponse)request.GetResponse();
                });

                if (response != null)
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        Logger.Debug("Log event: Exited. Response is OK.");
                        reponse = AppTelemetryAdapters.AdaptHttpResponse(response);
                    }
                    responseStatusCode = response.StatusCode.ToString();
                }
            },
            Logger,
            ex =>
            {
                WebException webEx = ex as WebException;
                if (webEx != null)
                {
                    Logger.Debug("Log event: Exited. Error response: WebException.");
                    // Handle WebException
                    reponse = AppTelemetryAdapters.AdaptHttpResponse((HttpWebResponse)webEx.Response);
                    return;
                }

                Logger.Debug("Log event: Exited. Error response.");
                // Unknown Exceptions
                reponse.IsLoggingSuccessful = false;
                reponse.ErrorDetails = "Unknown Exception - " + ex.Message;
            });

            return reponse;
        }

        /// <summary>
        /// Timer tick during backoff: it only wakes the worker, which retries the head event.
        /// </summary>
        private static void OnTimedEvent(Object sender, EventArgs e)
        {
            queueNotifier.Set();
        }

        /// <summary>
        /// Picks the endpoint by comparing the DawsServiceUri setting, trimmed and ignoring case,
        /// with three constants. The showInfoLog flag only raises the log level for non-production
        /// choices.
        /// </summary>
        private static string GetLogEventUrlBase(bool showInfoLog=false)
        {
            var curDawsUri = Settings.Default.DawsServiceUri.Trim();
            Logger.Debug("Daws Uri: " + curDawsUri);
            var dawsUriProd = AppTelemetryConstants.DawsUriProd.Trim();
            var dawsUriTest = AppTelemetryConstants.DawsUriTest.Trim();
            var dawsUriDev = AppTelemetryConstants.DawsUriDev.Trim();
            if (dawsUriProd.Equals(curDawsUri, StringComparison.OrdinalIgnoreCase))
            {
                Logger.Debug("DAWS: Production");
            }
            else if (dawsUriTest.Equals(curDawsUri, StringComparison.OrdinalIgnoreCase))
            {
                if (showInfoLog)
                    Logger.Info("DAWS: Test");
                else
                    Logger.Debug("DAWS: Test");           
            }
            else if (dawsUriDev.Equals(curDawsUri, StringComparison.OrdinalIgnoreCase))
            {
                if (showInfoLog)
                    Logger.Info("DAWS: Development");
                else
                    Logger.Debug("DAWS: Development");
            }
            else
            {
                if (!String.IsNullOrEmpty(curDawsUri))
                {
                     if (showInfoLog)
                        Logger.Info("Invalid DAWS URI, switch to Production.");
                    else
                        Logger.Debug("Invalid DAWS URI, switch to Production.");
                }
                // An empty or unknown setting falls back to production; only a non-empty unknown
                // value is reported.
                curDawsUri = dawsUriProd;
                Logger.Debug("DAWS: Production");
            }
            return curDawsUri;
        }

        /// <summary>
        /// ts is added before hmac, so the timestamp is signed too, and the signature covers every
        /// parameter except hmac. The URL is then built from the signed collection, and the request
        /// carries the cached device header and the API key as headers.
        /// </summary>
        static HttpWebRequest CreateDawsRequestImpl(string baseUrl, NameValueCollection queryStringParameters, string apiKey, string secretKey)
        {
            queryStringParameters.Add("ts", DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture));
            queryStringParameters.Add("hmac", Encryption.ComputeHash(secretKey, queryStringParameters));

            Uri fullUrl = HttpHelper.CreateUrl(new Uri(baseUrl), queryStringParameters);
            Logger.Debug("DAWS request full Url: " + fullUrl.ToString());

            if (fullUrl != null)
            {
                // Create the request with device header.
                string devInfo = deviceHeader;
                Logger.Debug("DAWS device header info: " + devInfo);

                // Create request
                HttpWebRequest request = null;
                // The request is created under impersonation, like the send in
                // LogEventImplementWithImpersonate.
                Impersonator.RunImpersonated(() =>
                {
                    request = (HttpWebRequest)WebRequest.Create(fullUrl);
                    request.Headers.Add(DawsDeviceInfoHeaderName, devInfo);
                    request.Headers.Add(DawsApiKeyHeaderName, apiKey);

                    // system proxy
                    var proxy = WebRequest.GetSystemWebProxy();
                    // Uses the system proxy only when it does not bypass baseUrl, and gives that
                    // proxy the default credentials.
                    if (!proxy.IsBypassed(new Uri(baseUrl)))
                    {
                        var webProxy = new WebProxy(proxy.GetProxy(new Uri(baseUrl)));
                        webProxy.Credentials = CredentialCache.DefaultCredentials;
                        request.Proxy = webProxy;
                    }
                });
                return request;
            }
            return null;
        }

        /// <summary>
        /// Builds 'key=value;' pairs in the fixed order below from SystemInfoRepository.GetSummary,
        /// leaving the last pair (pid) without ';'. WaitForDeviceHeaderReady relies on this shape
        /// to spot empty values.
        /// </summary>
        private static string GetDeviceInfoHeader()
        {
            StringBuilder sb = new StringBuilder();
            SummaryInfo si = SystemInfoRepository.GetSummary;
            if (string.IsNullOrEmpty(si.ServiceTag))
            {
                new Exception("Service tag is Null");
            }
            if (string.IsNullOrEmpty(si.SystemModel))
            {
                new Exception("SystemModel is Null");
            }
            sb.AppendFormat("{0}={1};", InfoHeaderKeys.ServiceTag, si.ServiceTag);
            sb.AppendFormat("{0}={1};", InfoHeaderKeys.PlatformName, si.SystemModel);
            sb.AppendFormat("{0}={1};", InfoHeaderKeys.LanguageCultureName, si.LanguageCulture);
            sb.AppendFormat("{0}={1};", InfoHeaderKeys.OsVersion, si.OSVersion);
            sb.AppendFormat("{0}={1};", InfoHeaderKeys.GeoId, si.GeoID);
            sb.AppendFormat("{0}={1};", InfoHeaderKeys.Cpu, si.CPUName);
            sb.AppendFormat("{0}={1};", InfoHeaderKeys.BiosVersion, si.BiosVersion);
            sb.AppendFormat("{0}={1};", InfoHeaderKeys.FreeDiskSpace, si.FreeDiskSpaceOfC);
            sb.AppendFormat("{0}={1};", InfoHeaderKeys.TotalSystemMemory, si.RamSize);
            // Formatted with the invariant culture, so the date's shape does not depend on the
            // machine's locale.
            sb.AppendFormat("{0}={1};", InfoHeaderKeys.OOBECompleteDate, si.OOBECompleteDate.ToString(CultureInfo.InvariantCulture));
            sb.AppendFormat("{0}={1}", InfoHeaderKeys.PlatformId, si.BiosID);

            return sb.ToString();
        }
    }
}
