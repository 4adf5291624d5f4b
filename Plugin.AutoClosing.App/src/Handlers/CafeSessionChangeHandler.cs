/*
 * When the cafe session opens, this finds paid delivery orders that are not closed with a printed
 * cheque and for which CheckAutoClosing is false, then calls MarkAsAutoClosing on those that the
 * session rules allow. The constructor subscribes to the session-opening notification, and each
 * notification runs CafeSessionHandle. CafeSessionHandle reads the config once and sends every
 * order, by service type, to the courier branch or the self-delivery branch. The subscription
 * stays live until Dispose. DeliveryCloseWorker acts on orders for which CheckAutoClosing returns
 * true.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using Plugin.AutoClosing.App.Extensions;
using Plugin.AutoClosing.App.Extensions.Order;
using Plugin.AutoClosing.App.Models.Config;
using Resto.Front.Api;
using Resto.Front.Api.Data.Brd;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Serilog;

namespace Plugin.AutoClosing.App.Handlers
{
    public class CafeSessionChangeHandler: IDisposable
    {
        #region Fields

        /// <summary>
        /// Holds every notification subscription, so one Dispose of this field releases all of
        /// them.
        /// </summary>
        private readonly IDisposable subscriptions;

        #endregion
        
        #region Constructors

        public CafeSessionChangeHandler()
        {
            var disposable = new CompositeDisposable();

            // The notification payload is ignored, because only the fact that a session is opening
            // matters here.
            var cafeSessionOpening = PluginContext.Notifications.CafeSessionOpening.Subscribe(
                item => CafeSessionHandle());
            disposable.Add(cafeSessionOpening);

            subscriptions = disposable;
        }

        #endregion
        
        #region Methods

        private void CafeSessionHandle()
        {
            // Each order has its own catch, so one failing order does not stop the remaining ones.
            // Exceptions are only logged, not rethrown.
            try
            {
                // The config is read once per session opening, so every order in this pass is
                // judged against the same settings.
                var pluginConfig = PluginContext.PluginConfig;
                // ToList fixes the set of orders before the loop, so marking orders inside the
                // loop does not change which orders are visited.
                PluginContext.Operations.GetDeliveryOrders(false)
                    // Выбираем не закрытые заказы
                    .Where(item => item.Status != OrderStatus.PrintedCheque) 
                    // Выбираем оплаченные заказы
                    .Where(item => item.IsPaid())
                    // Выбираем те, что еще не были отмечены как автоматически закрывающиеся
                    .Where(item => !item.CheckAutoClosing())
                    .ToList()
                    // Делаем действия с каждым заказом
                    .ForEach(item =>
                    {
                        try
                        {
                            DeliveryOrderHandle(pluginConfig, item);
                        }
                        catch (Exception exception)
                        {
                            Log.Error(exception, exception.Message);
                        }
                    });
            }
            catch (Exception exception)
            {
                Log.Error(exception, exception.Message);
            }
        }

        private void DeliveryOrderHandle(IPluginConfig pluginConfig, IDeliveryOrder deliveryOrder)
        {
            if (deliveryOrder == null)
                throw new ArgumentNullException(nameof(deliveryOrder));
            
            // The log line is written before the service-type check, so orders that are neither
            // self-delivery nor courier delivery are logged as found but left unmarked.
            Log.Information("Найден подходящий заказ {Number} при открытии смены.", deliveryOrder.Number);

            if (deliveryOrder.OrderType.OrderServiceType == OrderServiceTypes.SelfDelivery)
            {
                SelfDeliveryOrderHandle(pluginConfig, deliveryOrder);
            }
            else if (deliveryOrder.OrderType.OrderServiceType == OrderServiceTypes.CourierDelivery)
            {
                CourierDeliveryOrderHandle(pluginConfig, deliveryOrder);
            }
        }

        private void CourierDeliveryOrderHandle(IPluginConfig pluginConfig, IDeliveryOrder deliveryOrder)
        {
            if (deliveryOrder == null)
                throw new ArgumentNullException(nameof(deliveryOrder));

            // An inactive courier session rule marks nothing, whatever the delivery status.
            // Statuses other than OnWay and Delivered match neither branch, and the order stays
            // unmarked.
            if (pluginConfig.DeliverySessionCloseRule.IsActive == false)
                return;

            // Заказ в пути
            if (deliveryOrder.DeliveryStatus == DeliveryStatus.OnWay)
            {
                if (pluginConfig.DeliverySessionCloseRule.IsClosingOnWayStatus == false)
                    return;

                Log.Information("Заказ {Number} помечен как закрытый так как заказ в пути.", deliveryOrder.Number);
                deliveryOrder.MarkAsAutoClosing(PluginContext.Operations);
            }
            // Заказ доставлен
            else if (deliveryOrder.DeliveryStatus == DeliveryStatus.Delivered)
            {
                if (pluginConfig.DeliverySessionCloseRule.IsClosingDeliveredStatus == false)
                    return;

                Log.Information("Заказ {Number} помечен как закрытый так как заказ доставлен.", deliveryOrder.Number);
                deliveryOrder.MarkAsAutoClosing(PluginContext.Operations);
            }
        }

        private void SelfDeliveryOrderHandle(IPluginConfig pluginConfig, IDeliveryOrder deliveryOrder)
        {
            if (deliveryOrder == null)
                throw new ArgumentNullException(nameof(deliveryOrder));

            // An inactive self-delivery session rule marks nothing.
            if (pluginConfig.SelfDeliverySessionCloseRule.IsActive == false)
                return;

            // Заказ готовится
            var isCooking = !deliveryOrder.Items.Any(productitem =>
                productitem.Status != OrderItemStatus.Printed);

            // Заказ приготовлен
            var isCooked = !deliveryOrder.Items.Any(productitem =>
                productitem.Status != OrderItemStatus.Cooked);

            // isCooking means every item is Printed, and isCooked means every item is Cooked. An
            // order with no items makes both true and is handled here. Mixed statuses make both
            // false and leave the order unmarked, for example one Printed item and one Cooked
            // item.
            if (isCooking)
            {
                // When cooking closure is off, the method returns without trying the cooked
                // branch. So an order with no items is not marked even if IsClosingCookedStatus is
                // on.
                if (pluginConfig.SelfDeliverySessionCloseRule.IsClosingCookingStatus == false)
                    return;

                Log.Information("Заказ {Number} помечен как закрытый так как заказ готовится.", deliveryOrder.Number);
                deliveryOrder.MarkAsAutoClosing(PluginContext.Operations);
                // This return keeps an order with no items, which makes both flags true, from
                // being marked a second time by the cooked branch.
                return;
            }

            if (isCooked)
            {
                if (pluginConfig.SelfDeliverySessionCloseRule.IsClosingCookedStatus == false)
                    return;

                Log.Information("Заказ {Number} помечен как закрытый так как заказ приготовлен.", deliveryOrder.Number);
                deliveryOrder.MarkAsAutoClosing(PluginContext.Operations);
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            // After an explicit Dispose, the finalizer no longer needs to run.
            GC.SuppressFinalize(this);
        }
        
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only the disposing path releases the subscriptions. The finalizer path passes
                // false and leaves them alone.
                subscriptions?.Dispose();
            }
        }

        ~CafeSessionChangeHandler() => Dispose(disposing: false);
        
        #endregion
    }
}
