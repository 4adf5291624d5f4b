/*
 * Reacts to each delivery order change reported by the front API. Some orders pass on: those
 * without a printed cheque, paid in full and not yet flagged. They are routed by service type to
 * courier or self-delivery rules from the plugin config, which may flag them for automatic closing
 * through external data. The flag filter stops an order from being flagged again. A second
 * subscription logs every change, including ones the first filters out, and disposing the handler
 * ends both subscriptions.
 */
using Plugin.AutoClosing.App.Extensions;
using Plugin.AutoClosing.App.Extensions.Order;
using Plugin.AutoClosing.App.Models.Config;

using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace Plugin.AutoClosing.App.Handlers
{
    public class OrderChangeHandler : IDisposable
    {
        private readonly IDisposable subscriptions;

        public OrderChangeHandler()
        {
            // The flag lookup reads the order's external data and runs only for orders that pass
            // the status and payment filters; an order with ResultSum 1000 and
            // ProcessedPaymentsSum 600 is dropped before it.
            subscriptions = new CompositeDisposable
            {
                PluginContext.Notifications.DeliveryOrderChanged
                    .Where(item => item.Entity.Status != Resto.Front.Api.Data.Orders.OrderStatus.PrintedCheque)
                    .Where(item => item.Entity.IsPaid())
                    .Where(item => !item.Entity.CheckAutoClosing())
                    .Select(item => item.Entity)
                    .Subscribe(DeliveryOrderHandle),
                PluginContext.Notifications.DeliveryOrderChanged
                    .Select(item => item.Entity)
                    .Subscribe(deliveryOrder =>
                    {
                        // Runs for every change, whatever the filters of the first subscription
                        // decide, logging sums, statuses and service type.
                        Serilog.Log.Information("Заказ доставки {OrderNumber}:{OrderId} был изменен." +
                            "\n  Сумма заказа {ResultSum}. Cумма покрытая проведенными платежами {PaymentsSum}" +
                            "\n  Статус заказа: {Status}" +
                            "\n  Статус доставки: {DeliveryStatus}" +
                            "\n  Тип заказа: {OrderServiceType}",
                            deliveryOrder.Number, deliveryOrder.Id, deliveryOrder.ResultSum, deliveryOrder.ProcessedPaymentsSum,
                            deliveryOrder.Status.ToString(), deliveryOrder.DeliveryStatus.ToString(), deliveryOrder.OrderType.OrderServiceType.ToString());
                    }),
            };
        }

        /// <summary>
        /// Every exception, including the one from the null check, is caught and logged here so it
        /// does not leave the subscriber callback.
        /// </summary>
        private void DeliveryOrderHandle(Resto.Front.Api.Data.Orders.IDeliveryOrder deliveryOrder)
        {
            try
            {
                if (deliveryOrder == null)
                    throw new ArgumentNullException(nameof(deliveryOrder));

                Serilog.Log.Information("Найден подходящий заказ {Number} при изменении.", deliveryOrder.Number);

                var pluginConfig = PluginContext.PluginConfig;

                // Orders of any other service type are left untouched.
                if (deliveryOrder.OrderType.OrderServiceType == Resto.Front.Api.Data.Organization.OrderServiceTypes.SelfDelivery)
                    SelfDeliveryOrderHandle(pluginConfig, deliveryOrder);
                else if (deliveryOrder.OrderType.OrderServiceType == Resto.Front.Api.Data.Organization.OrderServiceTypes.CourierDelivery)
                    CourierDeliveryOrderHandle(pluginConfig, deliveryOrder);

            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, ex.Message);
            }
        }

        private void CourierDeliveryOrderHandle(IPluginConfig pluginConfig, Resto.Front.Api.Data.Orders.IDeliveryOrder deliveryOrder)
        {
            if (deliveryOrder == null)
                throw new ArgumentNullException(nameof(deliveryOrder));

            // Unlike the time-based handler, this method checks the status rule's IsActive itself;
            // with it off nothing is flagged.
            if (!pluginConfig.DeliveryStatusCloseRule.IsActive) return;

            // Only OnWay and Delivered orders can be flagged, each behind its own config switch;
            // any other delivery status leaves the order as it is.
            if (deliveryOrder.DeliveryStatus == Resto.Front.Api.Data.Brd.DeliveryStatus.OnWay)
            {
                if (!pluginConfig.DeliveryStatusCloseRule.IsClosingOnWayStatus) return;

                Serilog.Log.Information("Заказ {Number} помечен как закрытый так как заказ в пути.", deliveryOrder.Number);

                // The returned order is ignored; a failed write is handled inside the external
                // data helpers.
                deliveryOrder.MarkAsAutoClosing(PluginContext.Operations);
            }
            else if (deliveryOrder.DeliveryStatus == Resto.Front.Api.Data.Brd.DeliveryStatus.Delivered)
            {
                if (!pluginConfig.DeliveryStatusCloseRule.IsClosingDeliveredStatus) return;

                Serilog.Log.Information("Заказ {Number} помечен как закрытый так как заказ доставлен.", deliveryOrder.Number);

                deliveryOrder.MarkAsAutoClosing(PluginContext.Operations);
            }
        }

        private void SelfDeliveryOrderHandle(IPluginConfig pluginConfig, Resto.Front.Api.Data.Orders.IDeliveryOrder deliveryOrder)
        {
            if (deliveryOrder == null)
                throw new ArgumentNullException(nameof(deliveryOrder));

            if (!pluginConfig.SelfDeliveryStatusCloseRule.IsActive) return;

            // Checked before the cooked branch. An order whose items are all Printed, or that has
            // no items, takes this branch; one mixing Printed and Cooked items takes neither.
            if (deliveryOrder.IsFullCookingStarted())
            {
                if (!pluginConfig.SelfDeliveryStatusCloseRule.IsClosingCookingStatus) return;

                Serilog.Log.Information("Заказ {Number} помечен как закрытый так как заказ в готовке.", deliveryOrder.Number);

                deliveryOrder.MarkAsAutoClosing(PluginContext.Operations);
            }
            else if (deliveryOrder.IsFullCookingCompleted())
            {
                if (!pluginConfig.SelfDeliveryStatusCloseRule.IsClosingCookedStatus) return;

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
        /// The finalizer passes false, so the subscriptions are released only from an explicit
        /// Dispose call.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (disposing && subscriptions != null)
                subscriptions.Dispose();
        }

        ~OrderChangeHandler()
        {
            Dispose(false);
        }
    }
}
