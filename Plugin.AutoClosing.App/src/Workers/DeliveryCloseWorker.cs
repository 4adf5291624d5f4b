/*
 * Once a minute, this closes paid delivery orders that are still without a printed cheque and for
 * which CheckAutoClosing returns true. Elapsed fixes the list of matching orders, then closes each
 * one with CloseAsCourierDelivery or CloseAsSelfDelivery according to its service type. Each order
 * has its own catch, so one failure is logged and the remaining orders are still processed.
 */
using System;
using System.Linq;
using Awesome.Worker.Base;
using Plugin.AutoClosing.App.Extensions;
using Plugin.AutoClosing.App.Extensions.Order;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Exceptions;
using Serilog;

namespace Plugin.AutoClosing.App.Workers
{
    /// <summary>
    /// Воркер для закрытия доставок
    /// </summary>
    public class DeliveryCloseWorker : BaseWorker
    {
        /// <summary>
        /// Passes the worker name and a one-minute interval to BaseWorker, and forwards isRun
        /// unchanged. Workers.Initialize relies on its default of true.
        /// </summary>
        public DeliveryCloseWorker(bool isRun = true) : base(nameof(DeliveryCloseWorker), TimeSpan.FromMinutes(1), isRun)
        {
        }

        /// <summary>
        /// Метод, который ежеминутно выполняет работу воркера
        /// </summary>
        public override void Elapsed()
        {
            // These filters match the session handler's, except that CheckAutoClosing must be true
            // here. The plugin config is not read at all, so every flagged order is closed
            // regardless of the current rule settings.
            PluginContext.Operations.GetDeliveryOrders(false)
                // Выбираем не закрытые заказы
                .Where(item => item.Status != OrderStatus.PrintedCheque)
                // Выбираем оплаченные заказы
                .Where(item => item.IsPaid())
                // Выбираем те, что были автоматически открыты
                .Where(item => item.CheckAutoClosing())
                .ToList()
                // Делаем действия с каждым элементом
                .ForEach(deliveryOrder =>
                {
                    try
                    {
                        CloseOrder(deliveryOrder);
                        // Success is logged whenever CloseOrder returns, which includes orders
                        // whose service type CloseOrder skips.
                        Log.Information("Order {OrderNumber}:{OrderId} closed successfully.",
                                        deliveryOrder.Number,
                                        deliveryOrder.Id);
                    }
                    catch (EntityNotFoundException exception)
                    {
                        // A missing order is logged through Logger, while the other branches use
                        // Serilog's static Log.
                        Logger.Error(exception, exception.Message);
                    }
                    catch (EntityAlreadyInUseException)
                    {
                        // An order that is being edited is only logged. Nothing here clears its
                        // flag, so the next pass selects it again if it still matches the filters.
                        Log.Information("Failed to close order {OrderNumber}:{OrderId} because it was being edited at the time of closing.",
                                        deliveryOrder.Number,
                                        deliveryOrder.Id);
                    }
                    catch (PaymentActionFailedException exception)
                    {
                        // If the lowercased message contains the Russian or the English word for
                        // already, the order is taken as closed and only a warning is logged. Any
                        // other payment failure is logged as an error.
                        if (exception.Message.ToLower().Contains("уже") ||
                            exception.Message.ToLower().Contains("already"))
                        {
                            Log.Warning("Order {OrderNumber}:{OrderId} already closed.",
                                        deliveryOrder.Number,
                                        deliveryOrder.Id);
                        }
                        else
                        {
                            Log.Error(exception,
                                      "Failed to close order {OrderNumber}:{OrderId}. Error: {ErrorMessage}.",
                                      deliveryOrder.Number,
                                      deliveryOrder.Id,
                                      exception.Message);
                        }
                    }
                    catch (Exception exception)
                    {
                        // Any other exception is logged with the order's number and id, and the
                        // loop goes on to the next order.
                        Log.Error(exception,
                                  "Failed to close order {OrderNumber}:{OrderId}. Error: {ErrorMessage}.",
                                  deliveryOrder.Number,
                                  deliveryOrder.Id,
                                  exception.Message);
                    }
                });
        }

        /// <summary>
        /// Метод закрывает заказ 
        /// </summary>
        /// <param name="deliveryOrder"></param>
        private void CloseOrder(IDeliveryOrder deliveryOrder)
        {
            // Orders of any other service type match neither branch and are left unchanged.
            if (deliveryOrder.OrderType.OrderServiceType == OrderServiceTypes.SelfDelivery)
            {
                CloseSelfDeliveryOrder(deliveryOrder);
            }
            else if (deliveryOrder.OrderType.OrderServiceType == OrderServiceTypes.CourierDelivery)
            {
                CloseCourierDeliveryOrder(deliveryOrder);
            }
        }

        /// <summary>
        /// Метод закрывает заказ-доставку
        /// </summary>
        /// <param name="deliveryOrder"></param>
        private void CloseCourierDeliveryOrder(IDeliveryOrder deliveryOrder)
        {
            deliveryOrder.CloseAsCourierDelivery();
        }

        /// <summary>
        /// Метод закрывает заказ-самовывоз
        /// </summary>
        /// <param name="deliveryOrder"></param>
        private void CloseSelfDeliveryOrder(IDeliveryOrder deliveryOrder)
        {
            deliveryOrder.CloseAsSelfDelivery();
        }
    }
}
