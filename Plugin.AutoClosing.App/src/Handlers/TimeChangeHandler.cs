/*
 * On a worker tick, checks whether the local time has reached the configured daily minute for
 * courier or self-delivery closing, and if so flags matching orders. At that minute it takes
 * delivery orders without forcing a reload. It keeps those of the rule's service type that have no
 * printed cheque, are paid in full and are not yet flagged. Each goes to a handler that applies
 * the time rule's status switches, in its own try block, so one failure does not stop the rest.
 */
using Awesome.Worker.Base;

using Plugin.AutoClosing.App.Extensions;
using Plugin.AutoClosing.App.Extensions.Order;
using Plugin.AutoClosing.App.Models.Config;

using System;
using System.Linq;

namespace Plugin.AutoClosing.App.Handlers
{
    public class TimeChangeHandler : BaseWorker, IDisposable
    {
        /// <summary>
        /// The base worker receives this name and a 10-second interval.
        /// </summary>
        public TimeChangeHandler() : base("TimeChangeHandler", TimeSpan.FromSeconds(10))
        {
        }

        public override void Elapsed()
        {
            var pluginConfig = PluginContext.PluginConfig;
            // Uses the local clock, not UTC.
            TimeChange(pluginConfig, DateTime.Now);
        }

        /// <summary>
        /// Each rule is checked on its own, so both can fire in the same minute.
        /// </summary>
        public void TimeChange(IPluginConfig pluginConfig, DateTime dateTime)
        {
            if (pluginConfig.DeliveryTimeCloseRule.IsActive)
            {
                var deliveryAutoCloseTimeHour = pluginConfig.DeliveryTimeCloseRule.Time.Hours;
                var deliveryAutoCloseTimeMinutes = pluginConfig.DeliveryTimeCloseRule.Time.Minutes;

                // Only hour and minute are compared and seconds are ignored: a rule Time of 23:30
                // matches 23:30:00 through 23:30:59 and not 23:31. Later ticks within that minute
                // skip orders already flagged.
                if (dateTime.Hour == deliveryAutoCloseTimeHour && dateTime.Minute == deliveryAutoCloseTimeMinutes)
                {
                    // ToList fixes the set of matching orders before any of them is flagged.
                    PluginContext.Operations.GetDeliveryOrders(forceReload: false)
                        .Where(item => item.OrderType.OrderServiceType == Resto.Front.Api.Data.Organization.OrderServiceTypes.CourierDelivery)
                        .Where(item => item.Status != Resto.Front.Api.Data.Orders.OrderStatus.PrintedCheque)
                        .Where(item => item.IsPaid())
                        .Where(item => !item.CheckAutoClosing())
                        .ToList()
                        .ForEach(item =>
                        {
                            Serilog.Log.Information("Найден подходящий заказ {Number} для закрытия по времени {Time}.", item.Number, pluginConfig.DeliveryTimeCloseRule.Time);
                            // A failure on one order is logged and the loop goes on with the next.
                            try
                            {
                                CourierDeliveryOrderHandle(pluginConfig, item);
                            }
                            catch (Exception ex)
                            {
                                Serilog.Log.Error(ex, ex.Message);
                            }
                        });
                }
            }

            if (pluginConfig.SelfDeliveryTimeCloseRule.IsActive)
            {
                var selfDeliveryAutoCloseTimeHour = pluginConfig.SelfDeliveryTimeCloseRule.Time.Hours;
                var selfDeliveryAutoCloseTimeMinutes = pluginConfig.SelfDeliveryTimeCloseRule.Time.Minutes;

                // Same hour-and-minute match as above, using the self-delivery rule's Time.
                if (dateTime.Hour == selfDeliveryAutoCloseTimeHour && dateTime.Minute == selfDeliveryAutoCloseTimeMinutes)
                {
                    PluginContext.Operations.GetDeliveryOrders(forceReload: false)
                        .Where(item => item.OrderType.OrderServiceType == Resto.Front.Api.Data.Organization.OrderServiceTypes.SelfDelivery)
                        .Where(item => item.Status != Resto.Front.Api.Data.Orders.OrderStatus.PrintedCheque)
                        .Where(item => item.IsPaid())
                        .Where(item => !item.CheckAutoClosing())
                        .ToList()
                        .ForEach(item =>
                        {
                            Serilog.Log.Information("Найден подходящий заказ {Number} для закрытия по времени {Time}.", item.Number, pluginConfig.SelfDeliveryTimeCloseRule.Time);
                            try
                            {
                                SelfDeliveryOrderHandle(pluginConfig, item);
                            }
                            catch (Exception ex)
                            {
                                Serilog.Log.Error(ex, ex.Message);
                            }
                        });
                }
            }
        }

        /// <summary>
        /// IsActive is not checked here; TimeChange only calls this when the delivery time rule is
        /// active.
        /// </summary>
        private void CourierDeliveryOrderHandle(IPluginConfig pluginConfig, Resto.Front.Api.Data.Orders.IDeliveryOrder deliveryOrder)
        {
            if (deliveryOrder == null)
                throw new ArgumentNullException(nameof(deliveryOrder));

            // Same status branches as the change handler, but the switches come from the delivery
            // time rule.
            if (deliveryOrder.DeliveryStatus == Resto.Front.Api.Data.Brd.DeliveryStatus.OnWay)
            {
                if (!pluginConfig.DeliveryTimeCloseRule.IsClosingOnWayStatus)
                    return;

                Serilog.Log.Information("Заказ {Number} помечен как закрытый так как заказ в пути.", deliveryOrder.Number);

                deliveryOrder.MarkAsAutoClosing(PluginContext.Operations);
            }
            else if (deliveryOrder.DeliveryStatus == Resto.Front.Api.Data.Brd.DeliveryStatus.Delivered)
            {
                if (!pluginConfig.DeliveryTimeCloseRule.IsClosingDeliveredStatus)
                    return;

                Serilog.Log.Information("Заказ {Number} помечен как закрытый так как заказ доставлен.", deliveryOrder.Number);

                deliveryOrder.MarkAsAutoClosing(PluginContext.Operations);
            }
        }

        private void SelfDeliveryOrderHandle(IPluginConfig pluginConfig, Resto.Front.Api.Data.Orders.IDeliveryOrder deliveryOrder)
        {
            if (deliveryOrder == null)
                throw new ArgumentNullException(nameof(deliveryOrder));

            // All-Printed orders, including ones with no items, take this branch before the cooked
            // one is tested; a mix of Printed and Cooked items matches neither.
            if (deliveryOrder.IsFullCookingStarted())
            {
                if (!pluginConfig.SelfDeliveryTimeCloseRule.IsClosingCookingStatus)
                    return;

                Serilog.Log.Information("Заказ {Number} помечен как закрытый так как заказ готовится.", deliveryOrder.Number);

                deliveryOrder.MarkAsAutoClosing(PluginContext.Operations);
            }
            else if (deliveryOrder.IsFullCookingCompleted())
            {
                if (!pluginConfig.SelfDeliveryTimeCloseRule.IsClosingCookedStatus)
                    return;

                Serilog.Log.Information("Заказ {Number} помечен как закрытый так как заказ приготовлен.", deliveryOrder.Number);

                deliveryOrder.MarkAsAutoClosing(PluginContext.Operations);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Passes the flag on to the base worker's own disposal; the finalizer calls it with false.
        /// </summary>
        private void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        ~TimeChangeHandler()
        {
            Dispose(false);
        }
    }
}
