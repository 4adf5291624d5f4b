/*
 * Flags a delivery order for automatic closing by storing true under a fixed external data key,
 * and reads that flag back.
 */
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;

namespace Plugin.AutoClosing.App.Extensions.Order
{
    public static class DeliveryOrderAutoClosingDataExtensions
    {
        private const string AutoClosingDataKey = "AutoClosingData";

        public static IOrder MarkAsAutoClosing(this IDeliveryOrder order, IOperationService operationService)
        {
            return OrderExternalDataExtensions.TrySetExternalData<bool?>(order, AutoClosingDataKey, true, operationService);
        }

        public static bool CheckAutoClosing(this IDeliveryOrder order)
        {
            // A missing key or a stored null reads as false.
            return order.GetExternalData<bool?>(AutoClosingDataKey) ?? default;
        }
    }
}
