/*
 * Runs as an agent plugin that, when started, does two independent things. It logs the device's
 * service tag on a thread-pool task. After a 30-second delay on a background thread, it sends a
 * heartbeat event to app telemetry unless the registry already holds a parseable last-heartbeat
 * time. A successful send is recorded by writing the current local time under the agent's registry
 * path, so once a readable value exists no later start sends another heartbeat. The registry
 * accessor is created lazily and shared by the check and the write, and both run only on the
 * heartbeat thread.
 */
using Torritix.Client.Framework;
using Torritix.Client.Framework.Agent;
using Torritix.Client.Framework.Common;
using Torritix.Tribbles.Common;
using Torritix.Tribbles.Common.Logging;
using Torritix.Tribbles.Plugins.AppTelemetry.Contracts;
using Torritix.Tribbles.Plugins.AppTelemetry.Repository;
using Torritix.Tribbles.Plugins.SystemInfo;
using MDLC.WinService;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Torritix.Foundation.Services.Features
{
    [PluginInfo(Name = pluginName, Version = pluginVersion, Id = pluginGuid, Description = pluginDescription), PluginRequires(Id = "{4b930521-171b-4491-906f-03318eb4d71b}", Version = "2.0.2"), PluginRequires(Id = "{44cadb51-6149-49b2-a02d-c4efcaa3e89b}", Version = "2.0.1")]
    internal class HeartBeatPlugin : IAgentPlugin, IFrameworkPlugin
    {
        const string pluginName = "OneTimeHeartBeat";
        const string pluginVersion = "1.0.0.0";
        const string pluginGuid = "{991B5E15-327A-4415-97D9-26D8067189F7}";
        const string pluginDescription = "ALBEDEX installation heart beat.";

        private const string RegLastHeartBeatPing = "LastHeartbeat";

        private ILog logger;
        private IAgent agent;
        private ConfigurationMgr configurationMgrInstance;

        private bool IsShuttingDown { get; set; }

        /// <summary>
        /// Built from agent.ServiceName and used as both the read and the write path of
        /// ConfigurationMgr, so it needs the constructor to have received a non-null agent.
        /// </summary>
        private string ALBEDEXBaseRegistryPath => $"SOFTWARE\\Torritix\\{agent.ServiceName}";
        private ConfigurationMgr ConfigurationMgrInstance
        {
            get
            {
                // Created on first use without locking; in this class only the heartbeat thread
                // reaches it, through the check and then the write.
                if (configurationMgrInstance == null)
                {
                    configurationMgrInstance = new ConfigurationMgr(ALBEDEXBaseRegistryPath, ALBEDEXBaseRegistryPath, logger);
                }
                return configurationMgrInstance;
            }
        }
        /// <summary>
        /// The same format writes and parses LastHeartbeat; a stored value in any other shape fails
        /// TryParseExact and is treated as if no heartbeat had been sent.
        /// </summary>
        readonly string DateFormat = "yyyy-MM-dd HH:mm:ss";

        public HeartBeatPlugin(IAgent agent)
        {
            // A null agent leaves the agent, the logger and the event registration all unset.
            if (agent == null) { return; }
            this.agent = agent;
            // Wraps the agent's log named after the plugin in DcfLogger, so every ILog call in
            // this class goes to that log.
            Log log = agent.CreateLog(pluginName);
            logger = new DcfLogger(log);
            agent.RegisterForEvent("{C6A8D545-C650-4833-AEE1-354CD8F89116}", (object s, EventManagerArgs e) =>
            {
                IsShuttingDown = true;
            });
        }
        public string PolicyId
        {
            get
            {
                return string.Empty;
            }
        }

        public AgentPluginInfo GetAgentPluginInfo()
        {
            return new AgentPluginInfo()
            {
                PluginName = pluginName,
                PluginGuid = new Guid(pluginGuid),
                PluginVersion = pluginVersion,
                PluginDescription = pluginDescription,
                PluginEnabled = true
            };
        }

        public void OnStartPlugin()
        {
            // The service-tag lookup runs on the thread pool, so it neither delays nor waits for
            // the heartbeat thread; the two finish in no fixed order.
            Task.Run(() =>
            {
                LogServicetag();
            });
            StartHeartBeatProcessAsync();
        }

        public void OnStopPlugin()
        {
        }
        public void OnSetPolicies(string strPolicies)
        {
        }

        public void StartHeartBeatProcessAsync()
        {
            // IsBackground lets the process exit without waiting for the 30-second sleep or a
            // pending telemetry call.
            Thread backgroundThread = new Thread(DoHeartBeat)
            {
                Name = "LastHeartBeatPing",
                IsBackground = true
            };
            backgroundThread.Start();
        }

        private void DoHeartBeat()
        {
            // Fixed 30-second wait before the first registry check; nothing in this method
            // shortens it.
            Thread.Sleep(30000);
            // Each start makes one attempt with no retry loop, so a failed send is tried again
            // only on the next plugin start.
            Tryblock.Run(() =>
            {
                if (!IsRecentHeartBeatSent())
                {
                    logger.Debug("Start to send heartbeat.");
                    var heartBeat = new HeartbeatEventObj()
                    {
                        EventDateTime = DateTime.UtcNow,
                        AppVersion = ServiceContext.ProductVersion
                    };
                    Response result = AppTelemetryRepo.LogEvent(heartBeat);
                    // The registry is written only on success, so a failed send leaves the key as
                    // it was and the next start tries again.
                    if (result.IsLoggingSuccessful)
                    {
                        SetRegistryLastHeartBeatPingPing();
                        logger.Debug("Send one time heart beat successfully.");
                    }
                    else
                    {
                        logger.Info("ALBEDEX LastHearbeat failed.");
                        logger.Error(result.ErrorDetails);
                    }
                }
            });
        }

        private bool IsRecentHeartBeatSent()
        {
            // A missing value means no heartbeat has ever been recorded on this machine.
            if (!ConfigurationMgrInstance.IsKeyExisted(RegLastHeartBeatPing))
            {
                logger.Debug("It's the first time to do the heart beat.");
                return false;
            }

            var lastHeartbeatTime = ConfigurationMgrInstance.GetValue(RegLastHeartBeatPing);
            var lastHeartBeatPing = DateTime.MinValue;
            // A value written by SetRegistryLastHeartBeatPingPing parses back; an empty or
            // hand-edited string fails and returns false below.
            var isValidFormat = DateTime.TryParseExact(lastHeartbeatTime, DateFormat, null, System.Globalization.DateTimeStyles.None, out lastHeartBeatPing);

            if (!isValidFormat)
            {
                logger.Debug("LastHearbeat recorded check return false.Registry node is empty or can't be parsed.");
                logger.Info("Registry node is empty or can't be parsed.");
                return false;
            }
            // The parsed time is never compared with the current time, so any readable value
            // counts as sent and the heartbeat goes out once until the value is removed or becomes
            // unparseable.
            logger.Info("Last Hearbeat is {0}", lastHeartbeatTime);
            return true;
        }

        private void LogServicetag()
        {
            // Starts empty so that a failed lookup still logs the "ServiceTag:" line, with an
            // empty value.
            string serviceTag = string.Empty;
            Tryblock.Run(() =>
            {
                serviceTag = SystemInfoRepository.GetSummary.ServiceTag;
            });
            logger.Info("ServiceTag: {0}", serviceTag);
        }

        private void SetRegistryLastHeartBeatPingPing()
        {
            // Local time formatted with DateFormat, so IsRecentHeartBeatSent can parse it back
            // with TryParseExact.
            var value = DateTime.Now.ToString(DateFormat);
            Tryblock.Run(() =>
            {
                ConfigurationMgrInstance.SetValue(RegLastHeartBeatPing, value);
            });
            logger.Info("Send heartbeat. Value ={0}", value);
        }
    }
}
