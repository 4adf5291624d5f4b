/*
 * Stores and reads typed values in an order's external data, wrapped in a JSON object with a
 * single data property. Writes go through a fresh edit session against the current order version.
 * Polly retries them when the entity is in use or was modified. Reads fall back to an empty object
 * when the key is absent.
 */
using Newtonsoft.Json;

using Polly;

using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Editors.Stubs;
using Resto.Front.Api.Exceptions;

using System;
using System.Runtime.Remoting;

namespace Plugin.AutoClosing.App.Extensions.Order
{
    public static class OrderExternalDataExtensions
    {
        /// <summary>
        /// Envelope for stored values; with the fixed property name, true is stored as
        /// {"data":true}.
        /// </summary>
        public class OrderExternalData<T>
        {
            [JsonProperty("data")]
            public T Data { get; set; }
        }

        /// <summary>
        /// Returns the order passed in whether or not the data was stored, and null only for a null
        /// order.
        /// </summary>
        public static IOrder TrySetExternalData<T>(this IOrder order, string key, T data, IOperationService operationService = null)
        {
            if (order == null)
                return order;

            OrderExternalData<T> externalData = null;

            // Five retries follow the first attempt, 500 ms apart, so there are at most six
            // attempts; once they run out the last exception goes to the catch blocks below.
            var retryPolicy = Policy
                .Handle<EntityAlreadyInUseException>()
                .Or<EntityModifiedException>()
                .WaitAndRetry(5, item => TimeSpan.FromMilliseconds(500), (ex, timeSpan, retryNumber, context) =>
                {
                    Serilog.Log.Information("Set external data failed. ErrorType={ErrorType}. ErrorMessage={ErrorMessage}. Waiting {TimeSpan} before retrying. Attempt number {RetryNumber}.",
                        ex.GetType(),
                        ex.Message,
                        timeSpan,
                        retryNumber
                    );
                });

            try
            {
                retryPolicy.Execute(() =>
                {
                    externalData = order.SetExternalData(key, data, operationService);
                });
            }
            catch (RemotingException)
            {
                // On a remoting failure the whole retry sequence runs again with the plugin's own
                // operation service; exceptions thrown here are not handled by the catch blocks
                // that follow.
                retryPolicy.Execute(() =>
                {
                    externalData = order.SetExternalData(key, data, PluginContext.Operations);
                });
            }
            catch (EntityAlreadyInUseException)
            {
                // An entity still in use after all retries is logged and swallowed, so the caller
                // gets the order back without the data.
                Serilog.Log.Error("External data not set to order {OrderNum}:{OrderId} key:{Key} data:{@Data} becase entity already in use exception.",
                    order.Number, order.Id, key, externalData);
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, "External data not set to order {OrderNum}:{OrderId} key:{Key} data:{@Data}: {ErrorMessage}",
                    order.Number, order.Id, key, externalData, ex.Message);

                // Any other failure is rethrown, including an EntityModifiedException left after
                // the retries.
                throw;
            }

            return order;
        }

        private static OrderExternalData<T> SetExternalData<T>(this IOrder order, string key, T data, IOperationService operationService = null)
        {
            if (order == null)
                return null;

            operationService = operationService ?? PluginContext.Operations;

            var externalData = new OrderExternalData<T>()
            {
                Data = data,
            };

            var serializedData = externalData.ToJson(formatting: Formatting.None);

            var session = operationService.CreateEditSession();

            // This runs on each attempt, so a retry after an EntityModifiedException works on the
            // latest version of the order.
            order = order.GetCurrentVersion();

            session.AddOrderExternalData(key, serializedData, autoCommit: true, order);

            // A ConstraintViolationException is handled inside this call and never reaches the
            // retry policy. The call then returns null: nothing was stored, so no success is logged.
            if (session.SubmitChanges(operationService) == null)
                return null;

            Serilog.Log.Information("Set external data to order {OrderNum}:{OrderId} key:{Key} data:{@Data}",
                    order.Number, order.Id, key, externalData);

            return externalData;
        }

        public static T GetExternalData<T>(this IOrder order, string key)
        {
            // An absent key becomes an empty object, whose Data is the default of T, such as null
            // for bool?.
            var rawData = PluginContext.Operations.TryGetOrderExternalDataByKey(order, key) ?? "{}";
            var data = rawData.FromJson<OrderExternalData<T>>();

            return data.Data;
        }
    }
}
