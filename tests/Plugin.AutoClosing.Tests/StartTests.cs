using System;
using System.IO;
using System.Xml.Linq;
using Xunit;
using static Resto.Front.Api.Data.Brd.DeliveryStatus;
using static Resto.Front.Api.Data.Organization.OrderServiceTypes;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Plugin.AutoClosing.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartWritesDefaultConfigLogsAndDisposeUnsubscribes()
        {
            using (var run = new PluginRun())
            {
                var order = run.Order(1, CourierDelivery, OnWay);
                run.Start();

                var config = Path.Combine(run.Host.GetConfigsDirectoryPath(), "config.xml");
                Assert.True(XNode.DeepEquals(XDocument.Load(PluginRun.DefaultConfigPath), XDocument.Parse(File.ReadAllText(config))));
                Assert.Contains("[INFO] Storage directory:", run.Log.ToString());

                run.Plugin.Dispose();
                run.WriteConfig("DeliverySessionCloseRule.IsClosingOnWayStatus", "DeliveryStatusCloseRule.IsClosingOnWayStatus");
                var logged = run.Log.ToString().Length;
                run.Host.Operations.Notifications.RaiseCafeSessionOpening();
                run.Host.Operations.Notifications.RaiseDeliveryOrderChanged(order);

                Assert.False(PluginRun.Marked(order));
                Assert.Equal(logged, run.Log.ToString().Length);
            }
        }
    }
}
