// Example: the three classes of the LANLAREL SDK (010) against a running "Torritix Foundation Services" agent
// (stand-in: stubs/FoundationServices). Usage: mono LanlarelSdkExample.exe <apiKey> <secretKey>
using System;
using System.Threading;
using LANLAREL.SDK;
using Torritix.Foundation.Plugins.Notification;

static class Program
{
    static void Main(string[] args)
    {
        var summary = new SystemInfoService().GetSummary();
        Console.WriteLine("System: {0}, service tag {1}", summary.SystemModel, summary.ServiceTag);

        var result = new ApptelemetryService("1.0", args[0], args[1]).LogCustomEvent("SdkExample", "Hello");
        Console.WriteLine("Telemetry event taken: {0} {1}", result.IsLoggingSuccessful, result.ErrorDetails);

        var otb = new OTBService("SdkExample");
        otb.NotificationChanged += (type, ids) => Console.WriteLine("Changed: {0} {1}", type, string.Join(",", ids));
        otb.OTBConnect();
        otb.OTBPush(new NotificationItem { Title = "Hello from the SDK example" });
        foreach (NotificationItem item in otb.OTBQueryAllList())
        {
            Console.WriteLine("Item {0}: {1}", item.Id, item.Title);
            otb.OTBDelete(item.Id);
        }
        Thread.Sleep(1000); // the change callbacks arrive on their own
        otb.Close();
    }
}
