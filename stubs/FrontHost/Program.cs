// Stand-in for the host program (see Host.cs): runs the plug-in on the orders of a JSON file and
// takes commands from standard input, one a line.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Newtonsoft.Json;
using Resto.Front.Api.Data.Brd;
using Resto.Front.Api.Data.Orders;

namespace FrontHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: FrontHost.exe ORDERS.json [HOST_FOLDER]");
                return 2;
            }

            var orders = JsonConvert.DeserializeObject<List<DeliveryOrder>>(File.ReadAllText(args[0]));
            var host = new Host(args.Length > 1 ? args[1] : "host", new Operations(orders), Console.Out);
            using (host.Start(Assembly.Load("Plugin.AutoClosing.App")))
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                    Console.WriteLine(Execute(host.Operations, line));
            }

            return 0;
        }

        /// <summary>Carries out one command; what it prints, or what is wrong with it.</summary>
        private static string Execute(Operations operations, string line)
        {
            var words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            switch (words.FirstOrDefault())
            {
                case null:
                    return string.Empty;
                case "open":
                    lock (operations.Sync)
                        operations.Notifications.RaiseCafeSessionOpening();
                    return "cafe session opened";
                case "wait" when words.Length == 2 && double.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds):
                    Thread.Sleep(TimeSpan.FromSeconds(seconds));
                    return $"waited {seconds} s";
                case "orders":
                    lock (operations.Sync)
                        return string.Join(Environment.NewLine, operations.Orders);
                case "delivery" when words.Length == 3:
                    return Change(operations, words, order => order.DeliveryStatus = ParseStatus<DeliveryStatus>(words[2]));
                case "items" when words.Length == 3:
                    return Change(operations, words, order =>
                    {
                        var status = ParseStatus<OrderItemStatus>(words[2]);
                        order.Items.ForEach(item => item.Status = status);
                    });
                case "pay" when words.Length == 3:
                    return Change(operations, words, order =>
                    {
                        if (!decimal.TryParse(words[2], NumberStyles.Number, CultureInfo.InvariantCulture, out var sum))
                            throw new FormatException($"not a sum: {words[2]}");
                        order.ProcessedPaymentsSum += sum;
                    });
                default:
                    return "commands: open | delivery N STATUS | items N STATUS | pay N SUM | wait SECONDS | orders";
            }
        }

        /// <summary>Changes order number words[1] and raises DeliveryOrderChanged for it.</summary>
        private static string Change(Operations operations, string[] words, Action<DeliveryOrder> change)
        {
            lock (operations.Sync)
            {
                var order = operations.Orders.FirstOrDefault(item => item.Number.ToString(CultureInfo.InvariantCulture) == words[1]);
                if (order == null)
                    return $"no order number {words[1]}";
                try
                {
                    change(order);
                }
                catch (FormatException exception)
                {
                    return exception.Message;
                }

                operations.Notifications.RaiseDeliveryOrderChanged(order);
                return order.ToString();
            }
        }

        private static T ParseStatus<T>(string text) where T : struct
            => Enum.TryParse(text, true, out T status) && Enum.IsDefined(typeof(T), status)
                ? status
                : throw new FormatException($"no {typeof(T).Name} {text}: {string.Join(", ", Enum.GetNames(typeof(T)))}");
    }
}
