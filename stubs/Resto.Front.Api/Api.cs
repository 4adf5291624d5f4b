// Stand-in for the host's plug-in API (Resto.Front.Api), which no registry serves: only the members
// that the plug-in calls, written from its callers. The host (stubs/FrontHost) implements them.
using System;
using System.Collections.Generic;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Editors;

namespace Resto.Front.Api
{
    /// <summary>The host's services for its plug-ins; the host fills it before it creates them.</summary>
    public static class PluginContext
    {
        public static ILog Log { get; set; }
        public static IOperationService Operations { get; set; }
        public static INotificationService Notifications { get; set; }
        public static IPluginIntegrationService Integration { get; set; }
        public static ILicensingService Licensing { get; set; }
    }

    /// <summary>The class of a plug-in's assembly that the host creates; disposing it stops the plug-in.</summary>
    public interface IFrontPlugin : IDisposable
    {
    }

    /// <summary>The host's log.</summary>
    public interface ILog
    {
        void Info(string message);
        void Warn(string message);
        void Error(string message);
        void Error(string message, Exception exception);
    }

    /// <summary>The host's orders and the operations on them.</summary>
    public interface IOperationService
    {
        /// <summary>Signs a user in by pin.</summary>
        ICredentials AuthenticateByPin(string pin);
        IReadOnlyList<IDeliveryOrder> GetDeliveryOrders(bool forceReload);
        /// <summary>Throws EntityNotFoundException for an unknown id.</summary>
        IDeliveryOrder GetDeliveryOrderById(Guid id);
        /// <summary>Null when the order holds no data under the key.</summary>
        string TryGetOrderExternalDataByKey(IOrder order, string key);
        /// <summary>Closes the order with its processed payments; PaymentActionFailedException when it can't.</summary>
        void PayOrder(ICredentials credentials, IOrder order, string additionalInfo);
        IEditSession CreateEditSession();
        /// <summary>Applies the session's edits in the order they were made.</summary>
        ISubmittedEntities SubmitChanges(ICredentials credentials, IEditSession editSession);
    }

    /// <summary>What the host tells its plug-ins.</summary>
    public interface INotificationService
    {
        IObservable<EventArgs> CafeSessionOpening { get; }
        IObservable<EntityChangedEventArgs<IDeliveryOrder>> DeliveryOrderChanged { get; }
    }

    public sealed class EntityChangedEventArgs<T> : EventArgs
    {
        public EntityChangedEventArgs(T entity) => Entity = entity;

        public T Entity { get; }
    }

    /// <summary>The host's folders for a plug-in.</summary>
    public interface IPluginIntegrationService
    {
        string GetConfigsDirectoryPath();
        string GetDataStorageDirectoryPath();
    }

    /// <summary>The host's licences; the plug-in calls none of its members.</summary>
    public interface ILicensingService
    {
    }
}
