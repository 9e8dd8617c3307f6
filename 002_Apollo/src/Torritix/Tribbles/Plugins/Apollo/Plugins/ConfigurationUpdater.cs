/*
 * Downloads a configuration file from a cloud address, replaces the local copy when the server
 * reports a newer version, then records the new timestamp, sends a telemetry event and can restart
 * the host service. PerformUpdate drives the flow: DownloadAndUpdateConfig checks the address's
 * host, and DownLoadFileWithFileModifiedDate makes a conditional request. The download step writes
 * the server's Last-modified value into configTimestamp, which PerformUpdate then reads to store
 * the version and build the event. That field is shared state, so the download must finish before
 * it is used.
 */
using Torritix.Tribbles.Plugins.Apollo.Constants;
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Torritix.Tribbles.Common.Logging;
using Torritix.Tribbles.Common;
using Torritix.Tribbles.Plugins.AppTelemetry.Contracts;
using Torritix.Client.Framework;
using Torritix.Client.Framework.Common;
using System.Diagnostics;

namespace Torritix.Tribbles.Plugins.Apollo.Plugins
{
    /// <summary>
    /// ConfigurationUpdater is a helper class to handle the process of config updating..
    /// </summary>
    class ConfigurationUpdater
    {
        #region Static readonly variable
        /// <summary>
        /// Key under the plugin's stored settings that holds the Last-modified timestamp of the
        /// last applied download; it is read to build the conditional request and written after a
        /// successful update.
        /// </summary>
        private static readonly string configurationVerisonKey = "CloudVer";
        #endregion
        #region Logger
        private ILog Log;
        #endregion Log
        #region Variables
        /// <summary>
        /// Set only when a download succeeds, from the response's Last-modified header; holds no
        /// meaningful value if PerformUpdate runs without a successful download.
        /// </summary>
        private DateTime configTimestamp;
        private string serviceName;
        private string productVersion;
        private string pluginRegPath;
        #endregion Variables

        #region constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationUpdater"/> class.
        /// </summary>
        /// <param name="log">The log.</param>
        /// <param name="serviceName">Name of the service.</param>
        /// <param name="productVersion">The product version.</param>
        /// <param name="pluginRegPath">The plugin reg path.</param>
        public ConfigurationUpdater(ILog log, string serviceName, string productVersion, string pluginRegPath)
        {
            this.Log = log;
            this.serviceName = serviceName;
            this.productVersion = productVersion;
            this.pluginRegPath = pluginRegPath;
        }
        #endregion constructor

        #region internal function
        /// <summary>
        /// Perform the config updating process.
        /// </summary>
        internal void PerformUpdate()
        {            
            Tryblock.Run(() =>
            {
                // A false return covers both "no newer file" (304, 404) and download errors, so
                // nothing is stored, sent or restarted in those cases.
                if (DownloadAndUpdateConfig())
                {
                    ConfigurationMgr cfgMgr = new ConfigurationMgr(pluginRegPath, pluginRegPath, Log);
                    // The timestamp is written with the current culture's DateTime.ToString
                    // format, and the next run reads it back with DateTime.Parse under the same
                    // culture.
                    cfgMgr.SetValue(configurationVerisonKey, configTimestamp.ToString());
                    Log.Info("Update success.");                   

                    CustomEventObj customEvent = new CustomEventObj();
                    customEvent.EventName = "ConfigUpdate";
                    // The event carries the file's server timestamp converted to UTC, while
                    // EventDateTime records when the event was sent.
                    customEvent.EventData = configTimestamp.ToUniversalTime().ToString();
                    customEvent.EventDateTime = DateTime.UtcNow;
                    // When telemetry is disabled, Plugin.LogEvent returns an unsuccessful Response
                    // with an explanatory ErrorDetails instead of sending, so the failure branch
                    // is logged.
                    Response response =  Plugin.Instance.LogEvent(customEvent);
                    if (response.IsLoggingSuccessful) {
                        Log.Info("Send custom event success.");
                    } else {
                        Log.Info("Send custom event failed. " + response.ErrorDetails);
                    }
                    
                    //RestartService
                    if (Properties.Settings.Default.ApolloRST)
                    {
                        RestartService();
                    }
                    else
                    {
                        Log.Info("Auto-restart disabled");
                    }
                }               
            }, null, ex =>
            {
                // Any exception in the update flow ends here and is logged by message only,
                // including the untrusted-domain exception from DownloadAndUpdateConfig.
                Log.Error(ex.Message);
            });
        }

        /// <summary>
        /// Restart the service to make the new configuration works.
        /// </summary>
        private void RestartService()
        {
            TaskFactory taskFactory = new TaskFactory();
            // Runs on a separate task, so PerformUpdate returns without waiting for the restart.
            taskFactory.StartNew(() =>
            {
                // Names containing any of these shell-significant characters skip the restart,
                // because the name is placed inside a quoted cmd command line.
                if (serviceName != null && serviceName.IndexOfAny(new char[] { '"', '|', '<', '>', '^', '%' }) >= 0)
                {
                    Log.Info("Invalid service name, restart skipped.");
                    return;
                }
                System.Diagnostics.Process myProcess = new System.Diagnostics.Process();
                myProcess.StartInfo.FileName = "cmd";
                // With cmd's single '&', net start runs after net stop whether or not the stop
                // succeeded.
                myProcess.StartInfo.Arguments = @"/c net stop """ + serviceName + @""" & net start """ + serviceName + @"""";
                Log.Info("Begin to restart service: {0}.", serviceName);
                myProcess.Start();
                // Disposing the Process object only releases the handle; the launched cmd keeps
                // running, so the following log line does not mean the service has restarted yet.
                myProcess.Dispose();
                Log.Info("Restart success.");

            });
        }
        #endregion internal function

        #region private function
        private bool DownLoadFileWithFileModifiedDate(string localFile, string serverFile)
        {
            bool success = false;
            // The download goes to a temporary file first, so the live config file is only
            // replaced once the whole response has been written.
            string tempFile = Path.GetTempPath() + localFile+".tmp";
            HttpWebRequest request = HttpWebRequest.Create(serverFile) as HttpWebRequest;
            if (request != null)
            {
                ConfigurationMgr cfgMgr = new ConfigurationMgr(pluginRegPath, pluginRegPath, Log);
                String dateMod = cfgMgr.GetValue(configurationVerisonKey);
                if (!String.IsNullOrEmpty(dateMod))
                {
                    // Sending the stored timestamp as If-Modified-Since lets the server answer 304
                    // when nothing changed; on a first run no header is sent and the file is
                    // always fetched.
                    request.IfModifiedSince = DateTime.Parse(dateMod);
                    Log.Info("Found Local, modified date:" + dateMod);
                }
                else
                {
                    Log.Info("No local cloud file.");
                }

                Tryblock.Run(() =>
                {
                    WebResponse fsResponse = request.GetResponseByProxy();
                    //Responce code 304 will cause an exception(catched by Tryblock), we do nothing here.

                    if (fsResponse != null)
                    {
                        using (Stream stm = fsResponse.GetResponseStream())
                        {
                            // The Last-modified header is parsed before the file is written, so
                            // configTimestamp is set even if writing later fails and success stays
                            // false.
                            configTimestamp = DateTime.Parse(fsResponse.Headers.Get("Last-modified"));
                            if (File.Exists(tempFile)) {
                                File.Delete(tempFile);
                            }
                            using (FileStream fs = new FileStream(tempFile, FileMode.Create))
                            {
                                // Copies the response in 1024-byte chunks until Read returns 0 at
                                // end of stream.
                                byte[] buff = new byte[1024];
                                int nReadSize = 0;
                                nReadSize = stm.Read(buff, 0, buff.Length);
                                while (nReadSize > 0)
                                {
                                    fs.Write(buff, 0, nReadSize);
                                    nReadSize = stm.Read(buff, 0, buff.Length);
                                } //end of while
                            }
                        }
                        // Reached only when the whole body was written; any exception above skips
                        // this line and leaves success false.
                        success = true;
                    }
                }, Log, ex =>
                {
                    if (ex is WebException)
                    {
                        if (((WebException)ex).Response != null)
                        {
                            // HttpWebRequest surfaces 304 and 404 as a WebException, so both
                            // expected "no update" outcomes arrive here and are told apart by
                            // status code.
                            if (((HttpWebResponse)((WebException)ex).Response).StatusCode == HttpStatusCode.NotModified)
                            {
                                Log.Info("No update available");
                            }
                            else if (((HttpWebResponse)((WebException)ex).Response).StatusCode == HttpStatusCode.NotFound)
                            {
                                Log.Info("No config update found");
                            }
                            else
                            {
                                Log.Info("Download error: " + ex.Message);
                            }
                            ((WebException)ex).Response.Close();
                            success = false;
                        }
                    }
                    else
                    {
                        Log.Info("Download error: " + ex.Message);
                        success = false;
                    }
                });
            }
            else
            {
                Log.Info("Create - http request failed.");
                success = false;
            }
            if (success)
            {
                // The config file is placed in the application's base directory, overwriting any
                // existing copy, and the temp file is removed afterwards.
                string dest = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, localFile);
                File.Copy(tempFile, dest, true);
                Log.Info("Download config");
                Log.Debug("Download config file: " + dest);
                File.Delete(tempFile);
            }
            return success;
        }  //end of Download
        #endregion private function
        #region function
        /// <summary>
        /// Start to download and update config.
        /// </summary>
        /// <returns></returns>
        private bool DownloadAndUpdateConfig()
        {
            // Check the trusted address
            if (string.Compare(GetServerDomain(Properties.Settings.Default.CloudAddress), ApolloConstants.DownloadDomain, true) != 0)
            {
                // Rejects any CloudAddress whose host does not match DownloadDomain
                // case-insensitively, before any request is made.
                throw new Exception("It is not a trusted domain");
            }
            Log.Debug("Cloud address: " + string.Format(Properties.Settings.Default.CloudAddress, productVersion));
            // CloudAddress is a format string: its {0} placeholder is filled with the product
            // version, so each product version downloads from its own URL.
            return DownLoadFileWithFileModifiedDate(Properties.Settings.Default.CloudConfigFileName, string.Format(Properties.Settings.Default.CloudAddress, productVersion));
        }

        /// <summary>
        /// Gets the server domain.
        /// </summary>
        /// <param name="url">The URL.</param>
        /// <returns>the server domain.</returns>
        private string GetServerDomain(string url)
        {
            string returnValue = url;
            int index = url.IndexOf("//");
            if (index >= 0)
            {
                returnValue = url.Substring(index + 2);
            }
            index = returnValue.IndexOfAny(new char[] { ':', '/' });
            if (index >= 0)
            {
                returnValue = returnValue.Substring(0, index);
            }
            return returnValue;
        }
        #endregion function
    }
}
