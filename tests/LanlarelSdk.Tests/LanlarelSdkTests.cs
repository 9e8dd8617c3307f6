using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Web;
using System.Xml.Linq;
using LANLAREL.SDK;
using Tests.Shared;
using Torritix.Client.Framework.Security.Client;
using Torritix.Foundation.Plugins.Notification;
using Xunit;

namespace LanlarelSdk.Tests
{
    // The SDK's three classes through the running stand-in agent.
    public class LanlarelSdkTests : IClassFixture<FoundationAgent>
    {
        /// <summary>
        /// xUnit creates this once for the class and passes the same instance to each test's
        /// constructor.
        /// </summary>
        readonly FoundationAgent fixture;

        public LanlarelSdkTests(FoundationAgent fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void SystemInfoServiceAnswersTheSummaryOfTheMachine()
        {
            // Expected values come from the same stubs machine.xml that AgentProcess gives the
            // agent by default as WMI_MACHINE_FILE, so the test follows any edit to that file.
            XElement machine = XDocument.Load(Path.Combine(AgentProcess.RepoRoot, "stubs", "System.Management", "machine.xml")).Root;
            // Finds the first class element whose name attribute matches, then the first
            // descendant element named after the property; First throws if either is absent.
            string Wmi(string cls, string property) => machine.Descendants("class").First(c => (string)c.Attribute("name") == cls).Descendants(property).First().Value;

            var summary = new SystemInfoService().GetSummary();

            Assert.Equal(Wmi("Win32_BIOS", "SerialNumber"), summary.ServiceTag);
            Assert.Equal(Wmi("Win32_ComputerSystem", "Model"), summary.SystemModel);
        }

        [Fact]
        public void ApptelemetryServiceEventReachesTheTelemetryServer()
        {
            var service = new ApptelemetryService("3.1", FoundationAgent.ApiKey, FoundationAgent.SecretKey);

            Assert.True(service.LogCustomEvent("SdkEvent", "SdkData").IsLoggingSuccessful);

            // Each events.log line is split on tabs: field 0 must read 200 and field 1 the API
            // key, and field 3 is the request URL whose query carries the event. Single fails if
            // the event was logged more than once.
            string[] sent = fixture.WaitForEvent(l => l.Contains("SdkEvent")).Single(l => l.Contains("SdkEvent")).Split('\t');
            // Only the text after the last '?' is parsed as the query.
            var query = HttpUtility.ParseQueryString(sent[3].Split('?').Last());
            Assert.Equal(new[] { "200", FoundationAgent.ApiKey }, sent.Take(2));
            Assert.Equal(new[] { "CustomEvent", "SdkData", "3.1" }, new[] { query["eventTypeName"], query["additionalData2"], query["appVersion"] });
        }

        [Fact]
        public void OTBServicePushesQueriesAndDeletesAndConnectedClientsHearTheChanges()
        {
            var heard = new List<string>();
            var listener = new OTBService("SdkApp");
            // The event can be raised on another thread, so each add is locked. The listener
            // connects before the push so it hears both changes.
            listener.NotificationChanged += (type, ids) => { lock (heard) heard.Add(type + " " + string.Join(",", ids)); };
            listener.OTBConnect();
            var otb = new OTBService("SdkApp");

            otb.OTBPush(new NotificationItem { Id = "n1", Title = "Update ready" });
            NotificationItem item = otb.OTBQueryAllList().Single();
            otb.OTBDelete("n1");

            Assert.Equal("Update ready", item.Title);
            Assert.Empty(otb.OTBQueryAllList());
            // A service made for another app name sees none of SdkApp's notifications.
            Assert.Empty(new OTBService("OtherApp").OTBQueryAllList());
            // Polls at most 100 times every 100 ms, about 10 s, stopping once two changes are
            // heard; the assertion then also checks that New comes before Delete.
            for (int i = 0; i < 100 && heard.Count < 2; i++) Thread.Sleep(100);
            Assert.Equal(new[] { "New n1", "Delete n1" }, heard);
            otb.Close();
            listener.Close();
        }

        [Fact]
        public void AFaultOfTheNotificationServiceBecomesNotificationExceptionWithItsMessage()
        {
            // Deleting an id that was never pushed makes the service fault, and the SDK must
            // rethrow it as NotificationException carrying the service's own message.
            var ex = Assert.Throws<NotificationException>(() => new OTBService("SdkApp").OTBDelete("missing"));

            Assert.Equal("No notification missing for SdkApp.", ex.Message);
        }
    }

    // Paths that need no agent, or stop it.
    public class LanlarelSdkErrorTests
    {
        [Fact]
        public void EmptyArgumentsAreRefusedBeforeAnyCall()
        {
            // Built with valid arguments so the next two checks reach the methods' own argument
            // checks rather than the constructor's.
            var service = new ApptelemetryService("3.1", "key", "secret");

            Assert.Equal("secretKey", Assert.Throws<ArgumentException>(() => new ApptelemetryService("3.1", "key", "")).ParamName);
            Assert.Equal("itemName", Assert.Throws<ArgumentException>(() => service.LogClickEvent("Click", null)).ParamName);
            Assert.Equal("fileVersion", Assert.Throws<ArgumentException>(() => service.LogFileUploadFailed("u", "f", "", "i", null, null)).ParamName);
        }

        [Fact]
        public void NotificationSettingsKeepTheirValuesThroughTheDataContractSerializer()
        {
            // Serializes into a memory stream, rewinds to 0 so ReadObject starts at the first
            // byte, and reads a new instance back.
            T RoundTrip<T>(T value)
            {
                var serializer = new DataContractSerializer(typeof(T));
                using (var stream = new MemoryStream())
                {
                    serializer.WriteObject(stream, value);
                    stream.Position = 0;
                    return (T)serializer.ReadObject(stream);
                }
            }

            Assert.True(RoundTrip(new NotificationSettings { OnScreenAlert = true }).OnScreenAlert);
            NotificationSettingItem item = RoundTrip(new NotificationSettingItem { Value = 15, Text = "15 minutes" });
            Assert.Equal(new object[] { 15, "15 minutes" }, new object[] { item.Value, item.Text });
        }

        [Fact]
        public void WhenTheAgentStopsConnectedClientsAreToldAndTheSdkReportsItUnavailable()
        {
            var shutdown = new ManualResetEventSlim();
            var otb = new OTBService("SdkApp");
            otb.NotificationShutdown += shutdown.Set;
            // Only the agent is started, without the telemetry server. Leaving the using block
            // sends it SIGTERM through AgentProcess.Dispose while the client is still connected.
            using (FoundationAgent.Start())
                otb.OTBConnect();

            Assert.True(shutdown.Wait(10000));
            Assert.Throws<LANLARELUnavailableException>(() => new SystemInfoService().GetSummary());
            Assert.Throws<LANLARELUnavailableException>(() => new ApptelemetryService("3.1", "key", "secret").LogHeartbeatEvent());
            // After the stop, the notification path is expected to wrap an
            // AppAuthenticationTimoutException rather than throw LANLARELUnavailableException.
            Assert.IsType<AppAuthenticationTimoutException>(Assert.Throws<NotificationException>(() => new OTBService("SdkApp").OTBQueryAllList()).InnerException);
        }
    }
}
