/*
 * Extension checks and closing steps for delivery orders: whether payments cover the order total,
 * whether every item has reached a given kitchen status, and how to pay and close courier or
 * self-delivery orders through the plugin's operation service.
 */
using Resto.Front.Api.Data.Orders;
using System.Linq;

namespace Plugin.AutoClosing.App.Extensions
{
    public static class DeliveryOrderExtensions
    {
        public static bool IsPaid(this IDeliveryOrder deliveryOrder)
        {
            // Overpayment also counts: with ResultSum 500, a ProcessedPaymentsSum of 500 or 520
            // gives true and 480 gives false.
            return deliveryOrder.ProcessedPaymentsSum >= deliveryOrder.ResultSum;
        }

        public static bool IsFullCookingStarted(this IDeliveryOrder deliveryOrder)
        {
            // True only when no item has a status other than Printed, so an order with no items
            // also gives true.
            return !deliveryOrder.Items.Any(productitem =>
                 productitem.Status != OrderItemStatus.Printed
            );
        }

        public static bool IsFullCookingCompleted(this IDeliveryOrder deliveryOrder)
        {
            return !deliveryOrder.Items.Any(productitem =>
                productitem.Status != OrderItemStatus.Cooked
            );
        }

        public static void CloseAsCourierDelivery(this IDeliveryOrder deliveryOrder)
        {
            PluginContext.Operations.PayOrder(
                                     PluginContext.Credentials,
                                     deliveryOrder,
                                     additionalInfo: null);

            // Reads the order again by Id so the status check and the edits below use its state
            // after payment.
            deliveryOrder = PluginContext.Operations.GetDeliveryOrderById(deliveryOrder.Id);

            var changeSession = PluginContext.Operations.CreateEditSession();

            // Only an order that is on its way is set delivered and given an actual delivery time;
            // the close time is set in every case.
            if (deliveryOrder.DeliveryStatus == Resto.Front.Api.Data.Brd.DeliveryStatus.OnWay)
            {
                changeSession.SetDeliveryDelivered(deliveryOrder);
                changeSession.ChangeDeliveryActualDeliverTime(System.DateTime.Now, deliveryOrder);
            }

            changeSession.SetDeliveryCloseTime(System.DateTime.Now, deliveryOrder);
            PluginContext.Operations.SubmitChanges(PluginContext.Credentials, changeSession);
        }

        public static void CloseAsSelfDelivery(this IDeliveryOrder deliveryOrder)
        {
            // Self-delivery closing only pays the order; no delivery status or times are edited.
            PluginContext.Operations.PayOrder(
                                     PluginContext.Credentials,
                                     deliveryOrder,
                                     additionalInfo: null);
        }
    }
}
