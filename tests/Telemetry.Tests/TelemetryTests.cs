/*
 * Exercises the telemetry plugins end to end. Each test calls the running service through the
 * AppTelemetry client class or through named-pipe channels, then reads the requests the test
 * server logged (via the fixture's WaitFor) and checks their status, key header, device header and
 * query fields. The fixture is shared by the whole class, so the service process, the server's
 * events.log and the frequency limit carry over from one test to the next. Some tests restart the
 * agent with Agent.Dispose and StartAgent, and Fail switches the server's answer to drive the
 * retry, drop and buffering paths.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using ALBEDEX.Plugin.Interface;
using Torritix.Client.Framework.Security.Client;
using Torritix.Tribbles.Plugins.AppTelemetry.Capabilities;
using Torritix.Tribbles.Plugins.AppTelemetry.Contracts;
using Xunit;
using static Telemetry.Tests.AgentFixture;

namespace Telemetry.Tests
{
    // The plugins' jobs through their clients (011 proxies) and the running service; telemetry is checked at the server
    // stand-in. The service runs across the tests and its limit of 20 events in 5 s holds for a whole run, so the
    // tests run in the order written.
    [TestCaseOrderer("Telemetry.Tests.DeclarationOrder", "Telemetry.Tests")]
    public class TelemetryTests : IClassFixture<AgentFixture>
    {
        /// <summary>
        /// One instance serves the whole class. A test that restarts the service replaces its
        /// Agent, and every later test works with the restarted process.
        /// </summary>
        private readonly AgentFixture fixture;

        public TelemetryTests(AgentFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Each call builds a new client with the tests' API key and app version 2.0. Passing
        /// another secret makes the server's signature check fail, which the drop test uses to get
        /// a 401.
        /// </summary>
        private static AlbedexApptelemetryService Telemetry(string secretKey = SecretKey) =>
            new AlbedexApptelemetryService("2.0", ApiKey, secretKey);

        /// <summary>
        /// Opens a channel to one of the service's named-pipe endpoints. "AppTelemetry" needs keys
        /// on the event; "Internal/AppTelemetry" sends with the settings' keys, as the second test
        /// shows.
        /// </summary>
        private static IAppTelemetryApi Channel(string path) =>
            new ClientAgentFactory<IAppTelemetryApi>($"net.pipe://localhost/Torritix Help & Support/{path}/IAppTelemetryApi").CreateChannel();

        /// <summary>
        /// Matches a logged request by its status and by the event name the clients put in
        /// additionalData1. For example, Sent(e, 503, "Retried") picks the failed attempt in the
        /// retry test.
        /// </summary>
        private static bool Sent(ServerEvent e, int status, string name) => e.Status == status && e["additionalData1"] == name;

        [Fact]
        public void AppServiceAnswersTheSignedInUserThatWmiReports()
        {
            // The fixture reads User from the same machine description the service's WMI layer
            // reports, so both sides come from one source.
            Assert.Equal(User, new AppService().GetCurrentSignInUser());
        }

        [Fact]
        public void PublicEndpointRefusesAnEventWithoutKeysAndTheInternalOneSendsItWithTheSettingsKeys()
        {
            // Neither event sets ApiKey or SecretKey. The public endpoint answers with an error at
            // once, while the internal one accepts the event for sending.
            Response refused = Channel("AppTelemetry").LogCustomEvent(new CustomEventObj { EventName = "NoKeys" });
            Response taken = Channel("Internal/AppTelemetry").LogCustomEvent(new CustomEventObj { EventName = "InternalNoKeys" });

            Assert.Equal("ApiKey, SecretKey are required.", refused.ErrorDetails);
            Assert.True(taken.IsLoggingSuccessful);
            // Acceptance only means the event was queued. The wait confirms that the server later
            // got it with status 200.
            var events = fixture.WaitFor(es => es.Any(e => Sent(e, 200, "InternalNoKeys")));
            // The key header shows which pair the internal endpoint used: the settings' pair, not
            // the tests'.
            Assert.Equal("YOUR_API_KEY", events.Single(e => e["additionalData1"] == "InternalNoKeys").ApiKey);
            Assert.DoesNotContain(events, e => e["additionalData1"] == "NoKeys");
        }

        [Fact]
        public void WhileTheServerFailsAnEventStaysBufferedAndIsSentFirstOnceItRecovers()
        {
            // While the status file holds 503, every request fails, yet the call still reports
            // success; acceptance does not depend on the server.
            fixture.Fail(503);
            Assert.True(Telemetry().LogCustomEvent("Retried", "first").IsLoggingSuccessful);
            // Seeing the 503 proves that a send was attempted before the server recovers.
            fixture.WaitFor(es => es.Any(e => Sent(e, 503, "Retried")));

            // Deleting the status file restores normal answers, after which both the buffered
            // event and the new one must arrive.
            fixture.Fail(null);
            Telemetry().LogCustomEvent("Retried", "second");
            // Only the 200 answers count. Their additionalData2 order shows that the buffered
            // "first" went out before "second".
            var sent = fixture.WaitFor(es => es.Count(e => Sent(e, 200, "Retried")) == 2).Where(e => Sent(e, 200, "Retried"));
            Assert.Equal(new[] { "first", "second" }, sent.Select(e => e["additionalData2"]));
        }

        [Fact]
        public void BadRequestAndUnauthorizedDropTheEvent()
        {
            // The first drop comes from a 400 answer. The second comes from a wrong secret while
            // the server answers normally, so its 401 comes from the signature check.
            fixture.Fail(400);
            Telemetry().LogCustomEvent("BadRequest", "x");
            fixture.WaitFor(es => es.Any(e => Sent(e, 400, "BadRequest")));
            fixture.Fail(null);
            Telemetry("WrongSecret").LogCustomEvent("Unauthorized", "x");
            fixture.WaitFor(es => es.Any(e => Sent(e, 401, "Unauthorized")));

            // A later successful event gives retries time to appear. If either dropped event had
            // been kept, it would be resent and logged a second time.
            Telemetry().LogCustomEvent("AfterDrops", "x");
            var events = fixture.WaitFor(es => es.Any(e => Sent(e, 200, "AfterDrops")));
            // Exactly one entry for each dropped event: its single failed attempt, with no retry.
            Assert.Single(events, e => e["additionalData1"] == "BadRequest");
            Assert.Single(events, e => e["additionalData1"] == "Unauthorized");
        }

        [Fact]
        public void OnStopTheQueueIsSavedAndSentAfterTheNextStart()
        {
            // With the server failing, the event is still queued when the agent stops.
            fixture.Fail(503);
            Telemetry().LogCustomEvent("Saved", "x");
            fixture.WaitFor(es => es.Any(e => Sent(e, 503, "Saved")));
            // Stopping the service writes its queue to BufferFile, which the fixture deletes on
            // setup and teardown.
            fixture.Agent.Dispose();
            Assert.True(File.Exists(BufferFile));

            fixture.Fail(null);
            // The restart with a healthy server reads the saved event back and sends it; the file
            // is gone once the event is sent.
            fixture.StartAgent();
            fixture.WaitFor(es => es.Any(e => Sent(e, 200, "Saved")));
            Assert.False(File.Exists(BufferFile));
        }

        [Fact]
        public void EachOperationSendsOneSignedEventWithItsFieldsAndHeaders()
        {
            Thread.Sleep(5000); // the earlier tests' events leave the 5 s window of the frequency limit
            var service = Telemetry();
            IAppTelemetryApi api = Channel("AppTelemetry");
            // Each entry holds the expected eventTypeName, a query field and its expected value,
            // and the call. List order matters because the logged events are compared in this same
            // order.
            var calls = new List<(string type, string field, string value, Func<Response> call)>
            {
                ("ClickAction", "itemName", "Click", () => service.LogClickEvent("Click", "Page")),
                ("ApplicationStarted", "appVersion", "2.0", service.LogAppStartEvent),
                ("ApplicationExited", "itemName", "Exit", () => service.LogAppEndEvent("Exit", "Page")),
                ("ApplicationHeartbeat", "appVersion", "2.0", service.LogHeartbeatEvent),
                ("CustomEvent", "additionalData2", "Data", () => service.LogCustomEvent("Custom", "Data")),
                ("LoginAction", "additionalData1", "Login", () => service.LogLoginEvent("Login")),
                ("NavigationAction", "additionalData2", "To", () => service.LogNavigationEvent("From", "To")),
                ("NotificationAction", "additionalData2", "Text",
                    () => api.LogNotificationEvent(Keyed(new NotificationEventObj { NotificationName = "Note", NotificationText = "Text" }))),
                ("ButtonClicked", "itemName", "Button", () => api.LogButtonClicked(Keyed(new ButtonClickEventObj { ItemName = "Button" }))),
                ("MenuItemClicked", "itemName", "Menu", () => api.LogMenuItemClicked(Keyed(new ItemClickEventObj { ItemName = "Menu" }))),
                ("DownloadStarted", "filename", "a.exe", () => api.LogDownloadStartedEvent(OfFile(new DownloadStartedEventObj()))),
                ("DownloadCompleted", "filename", "a.exe", () => api.LogDownloadCompletedEvent(OfFile(new DownloadCompletedEventObj()))),
                ("DownloadFailed", "filename", "a.exe", () => api.LogDownloadFailedEvent(OfFile(new DownloadFailedEventObj()))),
                ("InstallationStarted", "url", "https://files.example/a.exe", () => api.LogInstallationStarted(OfFile(new InstallationStartedEventObj()))),
                ("InstallationCompleted", "fileVersion", "1.2.3", () => api.LogInstallationCompleted(OfFile(new InstallationCompletedEventObj()))),
                ("InstallationFailed", "fileVersion", "1.2.3", () => api.LogInstallationFailed(OfFile(new InstallationFailedEventObj()))),
                ("InstallationSkipped", "fileVersion", "1.2.3", () => api.LogInstallationSkipped(OfFile(new InstallationSkippedEventObj()))),
                ("FileUploaded", "filename", "a.exe", () => api.LogFileUploaded(OfFile(new FileUploadedEventObj()))),
                ("FileUploadSkipped", "filename", "a.exe", () => api.LogFileUploadSkipped(OfFile(new FileUploadSkippedEventObj()))),
                ("FileUploadFailed", "filename", "a.exe", () => api.LogFileUploadFailed(OfFile(new FileUploadFailedEventObj()))),
            };
            // Counts what the server has already logged, so only this test's requests are
            // examined. An always-true condition makes WaitFor return at once.
            int before = fixture.WaitFor(es => true).Count;

            // The calls run one after another in list order; the message names the type whose call
            // was refused.
            Assert.All(calls, c => Assert.True(c.call().IsLoggingSuccessful, c.type));

            // Only the tests' key: the service's own heartbeat (HeartBeat plugin, 30 s after start) is sent with the settings' key.
            var events = fixture.WaitFor(es => es.Skip(before).Count(e => e.ApiKey == ApiKey) >= calls.Count).Skip(before).Where(e => e.ApiKey == ApiKey).ToList();
            // Equal on the two sequences requires the same count and order, so each operation
            // produced exactly one event.
            Assert.Equal(calls.Select(c => c.type), events.Select(e => e["eventTypeName"]));
            // Zip pairs call i with logged event i.
            Assert.All(calls.Zip(events, (c, e) => (c, e)), x =>
            {
                Assert.Equal(200, x.e.Status); // the server checked the hmac with the key pair of the API key
                Assert.Equal(x.c.value, x.e[x.c.field]);
                // The device header starts with the service tag that the fixture read from the
                // machine description.
                Assert.StartsWith("st=" + ServiceTag + ";pn=", x.e.DeviceInfo);
            });
        }

        [Fact]
        public void AfterTwentyEventsWithinFiveSecondsNothingMoreIsSentUntilRestart()
        {
            var service = Telemetry();
            // Twenty-one events in a row. Earlier events may still sit in the 5 s window, so the
            // first refused index can be anywhere from 0 to 20.
            var results = Enumerable.Range(0, 21).Select(i => service.LogCustomEvent("Burst", i.ToString())).ToList();
            int tripped = results.FindIndex(r => !r.IsLoggingSuccessful);
            // FindIndex gives -1 when every call succeeded, which this range rejects; at least one
            // refusal is required.
            Assert.InRange(tripped, 0, 20);
            Thread.Sleep(5000);
            // This call comes after the window has passed and is appended to results, so the check
            // below covers it too.
            results.Add(Channel("Internal/AppTelemetry").LogCustomEvent(new CustomEventObj { EventName = "Burst", EventData = "later" }));

            Assert.All(results.Skip(tripped), r => Assert.Null(r.ErrorDetails)); // refused by the limit, not by the code after it
            // Only the events before the trip may arrive, in order, with data 0 to tripped-1. For
            // example, tripped = 0 makes WaitFor return at once and expects no Burst events.
            var sent = fixture.WaitFor(es => es.Count(e => Sent(e, 200, "Burst")) >= tripped).Where(e => Sent(e, 200, "Burst"));
            Assert.Equal(Enumerable.Range(0, tripped).Select(i => i.ToString()), sent.Select(e => e["additionalData2"]));
        }

        [Fact]
        public void EventsWaitWhileTheDeviceHeaderIsIncomplete()
        {
            string sysInfo = Path.Combine(Path.GetDirectoryName(BufferFile), "SystemInfo", "sysinfo.dat"); // the SystemInfo plugin's cache
            // The altered machine description is written into the server folder and handed to the
            // new agent as WMI_MACHINE_FILE.
            string machine = Path.Combine(fixture.ServerFolder, "machine.xml");
            File.WriteAllText(machine, File.ReadAllText(Path.Combine(global::Tests.Shared.AgentProcess.RepoRoot, "stubs", "System.Management", "machine.xml"))
                .Replace("SMBIOSBIOSVersion>", "Unknown>")); // no BIOS version: the header's bv field is empty
            // The agent is stopped and the SystemInfo cache deleted before the start with the
            // altered machine file.
            fixture.Agent.Dispose();
            File.Delete(sysInfo);
            fixture.StartAgent(machine);
            // The call is accepted even though the event cannot be sent yet.
            Assert.True(Telemetry().LogCustomEvent("HeaderWait", "x").IsLoggingSuccessful);
            fixture.Agent.WaitForLog("Device header is not ready for DAWS event yet.");
            // A fixed wait after the log line gives an early send time to show up in events.log.
            Thread.Sleep(3000);
            Assert.DoesNotContain(fixture.WaitFor(es => true), e => e["additionalData1"] == "HeaderWait");

            fixture.Agent.Dispose(); // the waiting event is kept and sent by the next start, with its header
            // The cache is deleted again before the restart without a machine file, which uses the
            // default description.
            File.Delete(sysInfo);
            fixture.StartAgent();
            // The header of the eventual send starts with the service tag.
            Assert.StartsWith("st=" + ServiceTag + ";", fixture.WaitFor(es => es.Any(e => Sent(e, 200, "HeaderWait"))).Single(e => e["additionalData1"] == "HeaderWait").DeviceInfo);
        }

        [Fact]
        public void HeartBeatSendsOneEventHalfAMinuteAfterStartAndRecordsIt()
        {
            // This is the key holding LastHeartbeat, which the fixture sets before the first
            // start.
            const string agentKey = @"SOFTWARE\Torritix\Torritix Help & Support";
            // Removing the value lets the next start send its heartbeat; false means no error if
            // the value is absent.
            using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(agentKey))
                key.DeleteValue("LastHeartbeat", false);
            fixture.Agent.Dispose();
            // The count is taken after the old process has stopped, so only the restarted
            // process's requests are considered.
            int before = fixture.WaitFor(es => true).Count;

            fixture.StartAgent();
            // A longer timeout covers the roughly half-minute delay before the heartbeat is sent.
            fixture.Agent.WaitForLog("Send heartbeat. Value =", 60);

            Func<ServerEvent, bool> heartbeat = e => e.Status == 200 && e["eventTypeName"] == "ApplicationHeartbeat";
            // Exactly one successful heartbeat arrives from this run.
            Assert.Single(fixture.WaitFor(es => es.Skip(before).Any(heartbeat)).Skip(before).Where(heartbeat));
            // The service records the send in the registry value the test removed.
            using (var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(agentKey))
                Assert.NotNull(key.GetValue("LastHeartbeat"));
        }

        /// <summary>
        /// Gives channel events the tests' key pair and version 2.0, as the client class does, so
        /// the public endpoint accepts them and the server checks them against the tests' key.
        /// </summary>
        private static T Keyed<T>(T eventObj) where T : LoggerEventObj
        {
            eventObj.ApiKey = ApiKey;
            eventObj.SecretKey = SecretKey;
            eventObj.AppVersion = "2.0";
            return eventObj;
        }

        /// <summary>
        /// Fills the url, filename and fileVersion fields that the file-event entries check, then
        /// adds the keys.
        /// </summary>
        private static T OfFile<T>(T eventObj) where T : FileEventObj
        {
            eventObj.Url = "https://files.example/a.exe";
            eventObj.FileName = "a.exe";
            eventObj.FileVersion = "1.2.3";
            return Keyed(eventObj);
        }
    }
}
