// Stand-in for the data types of the host's plug-in API (Resto.Front.Api), which no registry
// serves: only the members and values that the plug-in reads.
using System.Collections.Generic;
using Resto.Front.Api.Data.Brd;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Editors.Stubs;

namespace Resto.Front.Api.Data.Orders
{
    public enum OrderStatus
    {
        New,
        /// <summary>Paid and closed.</summary>
        PrintedCheque
    }

    public enum OrderItemStatus
    {
        New,
        /// <summary>Sent to the kitchen: cooking.</summary>
        Printed,
        Cooked
    }

    public interface IOrder : IOrderStub
    {
        int Number { get; }
        OrderStatus Status { get; }

        /// <summary>The order as the host holds it now.</summary>
        IOrder GetCurrentVersion();
    }

    public interface IDeliveryOrder : IOrder
    {
        decimal ResultSum { get; }
        decimal ProcessedPaymentsSum { get; }
        IReadOnlyList<IOrderItem> Items { get; }
        DeliveryStatus DeliveryStatus { get; }
        IOrderType OrderType { get; }
    }

    public interface IOrderItem
    {
        OrderItemStatus Status { get; }
    }

    public interface IOrderType
    {
        OrderServiceTypes OrderServiceType { get; }
    }
}

namespace Resto.Front.Api.Data.Brd
{
    public enum DeliveryStatus
    {
        New,
        OnWay,
        Delivered
    }
}

namespace Resto.Front.Api.Data.Organization
{
    public enum OrderServiceTypes
    {
        CourierDelivery,
        SelfDelivery
    }
}

namespace Resto.Front.Api.Data.Security
{
    /// <summary>A signed-in user, whom the host's operations act for.</summary>
    public interface ICredentials
    {
    }
}
