using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using FrontHost;
using Plugin.AutoClosing.App.Handlers;
using Plugin.AutoClosing.App.Workers;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Editors;
using Resto.Front.Api.Exceptions;
using Xunit;
using static Resto.Front.Api.Data.Brd.DeliveryStatus;
using static Resto.Front.Api.Data.Orders.OrderItemStatus;
using static Resto.Front.Api.Data.Organization.OrderServiceTypes;
using static Plugin.AutoClosing.Tests.PluginRun;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Plugin.AutoClosing.Tests
{
    public class JobTests
    {
        /// <summary>
        /// With no config of its own, starting the plug-in must leave in the configs folder a
        /// config.xml that is equal, as XML, to the bundled default; after Dispose, neither
        /// notification may mark the order or add anything to the log.
        /// </summary>
        [Fact]
        public void StartWritesDefaultConfigLogsAndDisposeUnsubscribes()
        {
            using (var run = new PluginRun())
            {
                var order = run.Order(1, CourierDelivery, OnWay);
                run.Start();

                var config = Path.Combine(run.Host.GetConfigsDirectoryPath(), "config.xml");
                Assert.True(XNode.DeepEquals(XDocument.Load(DefaultConfigPath), XDocument.Parse(File.ReadAllText(config))));
                Assert.Contains("[INFO] Storage directory:", run.Log.ToString());

                run.Plugin.Dispose();
                // This turns on the on-way rules for both the session event and the status event,
                // and the order is an on-way courier order, so only live subscriptions could mark
                // it; a failure below therefore points at unsubscribing, not at the rules.
                run.WriteConfig("DeliverySessionCloseRule.IsClosingOnWayStatus", "DeliveryStatusCloseRule.IsClosingOnWayStatus");
                // The length is taken after Dispose, so any line the two notifications cause makes
                // the log longer than this and fails the last assertion.
                var logged = run.Log.ToString().Length;
                run.Host.Operations.Notifications.RaiseCafeSessionOpening();
                run.Host.Operations.Notifications.RaiseDeliveryOrderChanged(order);

                Assert.False(Marked(order));
                Assert.Equal(logged, run.Log.ToString().Length);
            }
        }

        /// <summary>
        /// Only order 1 (paid, courier, on the way, under the delivery session rule) and order 2
        /// (self-delivery, under the cooked-status rule) may be marked. Order 3 is paid only 50,
        /// order 4 is already closed with PrintedCheque, and order 5 is a courier order that is not
        /// on the way.
        /// </summary>
        [Fact]
        public void ShiftOpeningMarksPaidOpenOrdersInTheRulesStates()
        {
            using (var run = new PluginRun())
            {
                var onWay = run.Order(1, CourierDelivery, OnWay);
                var cooked = run.Order(2, SelfDelivery);
                var unpaid = run.Order(3, CourierDelivery, OnWay, paid: 50);
                var closed = run.Order(4, CourierDelivery, OnWay);
                closed.Status = OrderStatus.PrintedCheque;
                var notOnWay = run.Order(5, CourierDelivery);
                run.WriteConfig("DeliverySessionCloseRule.IsClosingOnWayStatus", "SelfDeliverySessionCloseRule.IsClosingCookedStatus");
                run.Start();

                run.Host.Operations.Notifications.RaiseCafeSessionOpening();

                Assert.True(Marked(onWay) && Marked(cooked));
                Assert.False(Marked(unpaid) || Marked(closed) || Marked(notOnWay));
            }
        }

        /// <summary>
        /// The two changes straddle a rewrite of the config, so the test shows the rule is read at
        /// each change. With the delivered-status rule on, order 1 is marked and its log line
        /// written; after WriteConfig() with no flags, the same change to order 2 marks nothing.
        /// </summary>
        [Fact]
        public void OrderChangeMarksByTheStatusRuleOnlyWhenItIsOn()
        {
            using (var run = new PluginRun())
            {
                var first = run.Order(1, CourierDelivery);
                var second = run.Order(2, CourierDelivery);
                run.WriteConfig("DeliveryStatusCloseRule.IsClosingDeliveredStatus");
                run.Start();

                first.DeliveryStatus = Delivered;
                run.Host.Operations.Notifications.RaiseDeliveryOrderChanged(first);
                run.WriteConfig();
                second.DeliveryStatus = Delivered;
                run.Host.Operations.Notifications.RaiseDeliveryOrderChanged(second);

                Assert.True(Marked(first));
                Assert.False(Marked(second));
                Assert.Contains("Заказ 1 помечен как закрытый так как заказ доставлен.", run.Log.ToString());
            }
        }

        [Fact]
        public void TimeRuleMarksAtItsHourAndMinuteOnly()
        {
            using (var run = new PluginRun())
            {
                var courier = run.Order(1, CourierDelivery, OnWay);
                var self = run.Order(2, SelfDelivery, items: Printed);
                // The set time is the current hour plus 12 at the current minute, so it lies half
                // a day from the real clock. At 09:41 it is 21:41 today; at 15:20 it is 03:20
                // tomorrow, and TimeOfDay gives 03:20.
                var at = DateTime.Today.AddHours(DateTime.Now.Hour + 12).AddMinutes(DateTime.Now.Minute);
                run.WriteConfig(at.TimeOfDay, "DeliveryTimeCloseRule.IsClosingOnWayStatus", "SelfDeliveryTimeCloseRule.IsClosingCookingStatus");
                run.Start();

                // The handler is called directly with chosen times, so the test does not wait on
                // any clock.
                using (var handler = new TimeChangeHandler())
                {
                    // One minute past the set time must mark nothing; only the exact hour and
                    // minute may mark.
                    handler.TimeChange(PluginContext.PluginConfig, at.AddMinutes(1));
                    Assert.False(Marked(courier) || Marked(self));

                    handler.TimeChange(PluginContext.PluginConfig, at);
                    Assert.True(Marked(courier) && Marked(self));
                }
            }
        }

        /// <summary>
        /// One pass of the close worker, run synchronously, goes over three marked orders. isRun:
        /// false sets the timer's first run to infinite, so only the explicit Elapsed call acts.
        /// The payment of order 1 throws, yet orders 2 and 3 still close. The courier order also
        /// gets Delivered and both times. The unmarked order stays New, and a warning naming order
        /// 1 is logged.
        /// </summary>
        [Fact]
        public void CloseWorkerClosesMarkedOrdersAndGoesOnPastAFailedOne()
        {
            using (var run = new PluginRun())
            {
                var failing = run.Order(1, SelfDelivery, marked: true);
                var courier = run.Order(2, CourierDelivery, OnWay, marked: true);
                var self = run.Order(3, SelfDelivery, marked: true);
                var unmarked = run.Order(4, CourierDelivery, OnWay);
                run.Start(new FailingOperations(run) { FailPaymentOf = failing });

                new DeliveryCloseWorker(isRun: false).Elapsed();

                Assert.Equal(OrderStatus.PrintedCheque, courier.Status);
                Assert.Equal(Delivered, courier.DeliveryStatus);
                Assert.True(courier.ActualDeliveryTime != null && courier.CloseTime != null);
                Assert.Equal(OrderStatus.PrintedCheque, self.Status);
                Assert.Equal(OrderStatus.New, unmarked.Status);
                Assert.Contains("[WARN] Order 1:", run.Log.ToString());
            }
        }

        /// <summary>
        /// Only the cooked flag is written, so the loaded config must show cooked on and cooking
        /// off. A config that still showed the bundled default's flags would mean the file in the
        /// configs folder was not read.
        /// </summary>
        [Fact]
        public void ConfigFileInTheConfigsFolderWinsOverTheBundledDefault()
        {
            using (var run = new PluginRun())
            {
                run.WriteConfig("SelfDeliveryStatusCloseRule.IsClosingCookedStatus");
                run.Start();

                Assert.True(PluginContext.PluginConfig.SelfDeliveryStatusCloseRule.IsClosingCookedStatus);
                Assert.False(PluginContext.PluginConfig.SelfDeliveryStatusCloseRule.IsClosingCookingStatus);
            }
        }

        /// <summary>
        /// SubmitChanges throws EntityAlreadyInUseException on its first two calls. The order must
        /// still end up marked, and a final count of -1 proves exactly three submits: 2 becomes 1
        /// and throws, 1 becomes 0 and throws, 0 becomes -1 and passes. A fourth submit would leave
        /// -2.
        /// </summary>
        [Fact]
        public void MarkingIsRetriedWhileTheOrderIsInUse()
        {
            using (var run = new PluginRun())
            {
                var order = run.Order(1, SelfDelivery);
                run.WriteConfig("SelfDeliverySessionCloseRule.IsClosingCookedStatus");
                var operations = new FailingOperations(run) { SubmitFailures = 2 };
                run.Start(operations);

                operations.Notifications.RaiseCafeSessionOpening();

                Assert.True(Marked(order));
                Assert.Equal(-1, operations.SubmitFailures);
            }
        }

        [Fact]
        public void LogBridgeSendsEachLevelToTheHostLog()
        {
            using (var run = new PluginRun())
            {
                run.Start();
                var logged = run.Log.ToString().Length;

                Serilog.Log.Error(new InvalidOperationException("boom"), "first {Number}", 1);
                Serilog.Log.Error("second");
                Serilog.Log.Information("third");
                Serilog.Log.Warning("fourth");

                // Only the text written after start is split. The exception is created, not
                // thrown, so it has no stack trace and its text is the single line "Type:
                // message". That puts the remaining levels at index 2 onward, and the trailing
                // empty item is what splitting after the last newline leaves.
                var lines = run.Log.ToString().Substring(logged).Split(new[] { Environment.NewLine }, StringSplitOptions.None);
                Assert.Equal("[ERROR] first 1", lines[0]);
                Assert.StartsWith("System.InvalidOperationException: boom", lines[1]);
                Assert.Equal(new[] { "[ERROR] second", "[INFO] third", "[WARN] fourth", "" }, lines.Skip(2));
            }
        }

        /// <summary>The stand-in's operations, with a payment that fails as already closed and submits that fail while in use.</summary>
        private sealed class FailingOperations : Operations
        {
            /// <summary>
            /// Operations copies the list but not the orders in it, so payments and edits land on
            /// the same objects that the test's variables assert on.
            /// </summary>
            public FailingOperations(PluginRun run) : base(run.Orders) { }

            public DeliveryOrder FailPaymentOf { get; set; }

            public int SubmitFailures { get; set; }

            public override void PayOrder(Resto.Front.Api.Data.Security.ICredentials credentials, IOrder order, string additionalInfo)
            {
                // When FailPaymentOf is null, null?.Id is a null Guid? and never equals an order
                // id, so no payment fails.
                if (order.Id == FailPaymentOf?.Id)
                    throw new PaymentActionFailedException("Order is already closed.");
                base.PayOrder(credentials, order, additionalInfo);
            }

            public override ISubmittedEntities SubmitChanges(Resto.Front.Api.Data.Security.ICredentials credentials, IEditSession editSession)
            {
                // The count is read before it is decremented: with 2, the first two calls throw
                // and the third passes, leaving the count at -1.
                if (SubmitFailures-- > 0)
                    throw new EntityAlreadyInUseException("The order is being edited.");
                return base.SubmitChanges(credentials, editSession);
            }
        }
    }
}
