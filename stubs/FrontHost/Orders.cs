// Stand-in for the host program's orders and operations on them (see Host.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using Resto.Front.Api;
using Resto.Front.Api.Data.Brd;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Editors;
using Resto.Front.Api.Editors.Stubs;
using Resto.Front.Api.Exceptions;

namespace FrontHost
{
    /// <summary>A delivery order as the host holds it, read from the orders file.</summary>
    public class DeliveryOrder : IDeliveryOrder, IOrderType
    {
        public Guid Id { get; set; }
        public int Number { get; set; }
        public OrderServiceTypes OrderServiceType { get; set; }
        public OrderStatus Status { get; set; }
        public DeliveryStatus DeliveryStatus { get; set; }
        public decimal ResultSum { get; set; }
        public decimal ProcessedPaymentsSum { get; set; }
        public List<OrderItem> Items { get; set; } = new List<OrderItem>();
        public Dictionary<string, string> ExternalData { get; } = new Dictionary<string, string>();
        public DateTime? ActualDeliveryTime { get; set; }
        public DateTime? CloseTime { get; set; }

        IReadOnlyList<IOrderItem> IDeliveryOrder.Items => Items;

        IOrderType IDeliveryOrder.OrderType => this;

        public IOrder GetCurrentVersion() => this;

        public override string ToString()
            => $"#{Number} {OrderServiceType} {Status} delivery={DeliveryStatus} sum={ResultSum} paid={ProcessedPaymentsSum}"
               + $" items=[{string.Join(",", Items.Select(item => item.Status))}]"
               + $" data={{{string.Join(",", ExternalData.Select(pair => pair.Key + "=" + pair.Value))}}}"
               + $" delivered={ActualDeliveryTime:HH:mm:ss} closed={CloseTime:HH:mm:ss}";
    }

    public class OrderItem : IOrderItem
    {
        public OrderItemStatus Status { get; set; }
    }

    /// <summary>The host's notifications, raised on the caller's thread.</summary>
    public class Notifications : INotificationService
    {
        private readonly Subject<EventArgs> cafeSessionOpening = new Subject<EventArgs>();
        private readonly Subject<EntityChangedEventArgs<IDeliveryOrder>> deliveryOrderChanged = new Subject<EntityChangedEventArgs<IDeliveryOrder>>();

        public IObservable<EventArgs> CafeSessionOpening => cafeSessionOpening;

        public IObservable<EntityChangedEventArgs<IDeliveryOrder>> DeliveryOrderChanged => deliveryOrderChanged;

        public void RaiseCafeSessionOpening() => cafeSessionOpening.OnNext(EventArgs.Empty);

        public void RaiseDeliveryOrderChanged(IDeliveryOrder order) => deliveryOrderChanged.OnNext(new EntityChangedEventArgs<IDeliveryOrder>(order));
    }

    /// <summary>The host's operations on the orders it holds. Sync guards them from the plug-in's timers.</summary>
    public class Operations : IOperationService
    {
        private readonly List<DeliveryOrder> orders;

        public Operations(IEnumerable<DeliveryOrder> orders)
        {
            this.orders = orders.ToList();
            this.orders.Where(order => order.Id == Guid.Empty).ToList().ForEach(order => order.Id = Guid.NewGuid());
        }

        public object Sync { get; } = new object();

        public Notifications Notifications { get; } = new Notifications();

        public IReadOnlyList<DeliveryOrder> Orders => orders;

        public ICredentials AuthenticateByPin(string pin) => new Credentials();

        public IReadOnlyList<IDeliveryOrder> GetDeliveryOrders(bool forceReload)
        {
            lock (Sync)
                return orders.ToList();
        }

        public IDeliveryOrder GetDeliveryOrderById(Guid id) => Find(id);

        public string TryGetOrderExternalDataByKey(IOrder order, string key)
        {
            lock (Sync)
                return Find(order.Id).ExternalData.TryGetValue(key, out var value) ? value : null;
        }

        /// <summary>Closes an order whose processed payments cover its sum.</summary>
        public virtual void PayOrder(ICredentials credentials, IOrder order, string additionalInfo)
        {
            lock (Sync)
            {
                var deliveryOrder = Find(order.Id);
                if (deliveryOrder.Status == OrderStatus.PrintedCheque)
                    throw new PaymentActionFailedException($"Order {deliveryOrder.Number} is already closed.");
                if (deliveryOrder.ProcessedPaymentsSum < deliveryOrder.ResultSum)
                    throw new PaymentActionFailedException($"Order {deliveryOrder.Number}: payments {deliveryOrder.ProcessedPaymentsSum} do not cover {deliveryOrder.ResultSum}.");
                deliveryOrder.Status = OrderStatus.PrintedCheque;
                Notifications.RaiseDeliveryOrderChanged(deliveryOrder);
            }
        }

        public IEditSession CreateEditSession() => new EditSession();

        /// <summary>Applies the edits in order, then tells of each changed order once.</summary>
        public virtual ISubmittedEntities SubmitChanges(ICredentials credentials, IEditSession editSession)
        {
            lock (Sync)
            {
                var changed = new List<DeliveryOrder>();
                foreach (var edit in ((EditSession)editSession).Edits)
                {
                    var order = Find(edit.Key);
                    edit.Value(order);
                    if (!changed.Contains(order))
                        changed.Add(order);
                }

                changed.ForEach(Notifications.RaiseDeliveryOrderChanged);
                return new SubmittedEntities();
            }
        }

        private DeliveryOrder Find(Guid id)
            => orders.FirstOrDefault(order => order.Id == id) ?? throw new EntityNotFoundException($"Order {id} not found.");

        private sealed class Credentials : ICredentials
        {
        }

        private sealed class SubmittedEntities : ISubmittedEntities
        {
        }
    }

    /// <summary>Edits kept until Operations.SubmitChanges applies them.</summary>
    public class EditSession : IEditSession
    {
        public List<KeyValuePair<Guid, Action<DeliveryOrder>>> Edits { get; } = new List<KeyValuePair<Guid, Action<DeliveryOrder>>>();

        public void AddOrderExternalData(string key, string value, bool autoCommit, IOrderStub order)
            => Add(order, edited => edited.ExternalData[key] = value);

        public void SetDeliveryDelivered(IOrderStub order) => Add(order, edited => edited.DeliveryStatus = DeliveryStatus.Delivered);

        public void ChangeDeliveryActualDeliverTime(DateTime actualDeliverTime, IOrderStub order)
            => Add(order, edited => edited.ActualDeliveryTime = actualDeliverTime);

        public void SetDeliveryCloseTime(DateTime closeTime, IOrderStub order) => Add(order, edited => edited.CloseTime = closeTime);

        private void Add(IOrderStub order, Action<DeliveryOrder> edit) => Edits.Add(new KeyValuePair<Guid, Action<DeliveryOrder>>(order.Id, edit));
    }
}
