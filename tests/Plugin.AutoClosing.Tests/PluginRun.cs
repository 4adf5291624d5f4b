/*
 * Sets up one test run: it gets its own temp folder, writes a config.xml built from the bundled
 * default, and starts the AutoDeliveryClosingPlugin assembly in a Host over that folder. Orders
 * made with Order are collected in Orders. Unless another Operations is supplied, Start hands that
 * list to a new Operations. Dispose releases the plug-in and then deletes the folder with
 * everything in it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using FrontHost;
using Resto.Front.Api;
using Resto.Front.Api.Data.Brd;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;

namespace Plugin.AutoClosing.Tests
{
    /// <summary>The plug-in started in the stand-in host over a new host folder and the orders made here.</summary>
    public sealed class PluginRun : IDisposable
    {
        public static readonly string DefaultConfigPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "default_config.xml");

        /// <summary>
        /// A GUID in "N" form keeps the folders of repeated or parallel runs apart.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "autoclosing-" + Guid.NewGuid().ToString("N"));

        public List<DeliveryOrder> Orders { get; } = new List<DeliveryOrder>();

        public StringWriter Log { get; } = new StringWriter();

        public Host Host { get; private set; }

        public IFrontPlugin Plugin { get; private set; }

        /// <summary>
        /// True only when the AutoClosingData entry is exactly the JSON text that Order writes for
        /// marked orders.
        /// </summary>
        public static bool Marked(DeliveryOrder order)
            => order.ExternalData.TryGetValue("AutoClosingData", out var data) && data == "{\"data\":true}";

        public DeliveryOrder Order(int number, OrderServiceTypes type, DeliveryStatus delivery = DeliveryStatus.New,
            OrderItemStatus items = OrderItemStatus.Cooked, decimal paid = 100, bool marked = false)
        {
            // ResultSum is fixed at 100, so the default paid of 100 matches it exactly. For
            // example, paid 40 leaves 60 of the sum unpaid.
            var order = new DeliveryOrder
            {
                Number = number, OrderServiceType = type, DeliveryStatus = delivery, ResultSum = 100, ProcessedPaymentsSum = paid,
                Items = { new OrderItem { Status = items } }
            };
            if (marked)
                order.ExternalData["AutoClosingData"] = "{\"data\":true}";
            Orders.Add(order);
            return order;
        }

        /// <summary>Writes config.xml: the bundled default with each "Rule.Flag" and its rule's IsActive on, and the rules' Time.</summary>
        public void WriteConfig(params string[] flags) => WriteConfig(null, flags);

        public void WriteConfig(TimeSpan? time, params string[] flags)
        {
            var config = XDocument.Load(DefaultConfigPath);
            foreach (var flag in flags)
            {
                // A flag such as "Rule.Flag" is split on the dot: the first part names a child of
                // the root and the second a child of that rule. A flag with no dot, or an element
                // name that does not exist, throws.
                var rule = config.Root.Element(flag.Split('.')[0]);
                rule.Element("IsActive").Value = "true";
                rule.Element(flag.Split('.')[1]).Value = "true";
            }

            if (time != null)
                config.Root.Descendants("Time").ToList().ForEach(element => element.Value = time.ToString());
            // CreateDirectory does nothing if configs already exists, so a second call overwrites
            // config.xml.
            config.Save(Path.Combine(Directory.CreateDirectory(Path.Combine(folder, "configs")).FullName, "config.xml"));
        }

        public void Start(Operations operations = null)
        {
            Host = new Host(folder, operations ?? new Operations(Orders), Log);
            Plugin = Host.Start(typeof(AutoDeliveryClosingPlugin).Assembly);
        }

        public void Dispose()
        {
            Plugin?.Dispose();
            // Runs after the plug-in is disposed. The recursive delete also removes the config and
            // anything else written under the folder.
            Directory.Delete(folder, true);
        }
    }
}
