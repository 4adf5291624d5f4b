// Stand-in for the editors and exceptions of the host's plug-in API (Resto.Front.Api), which no
// registry serves: only what the plug-in calls or catches.
using System;
using Resto.Front.Api.Editors.Stubs;

namespace Resto.Front.Api.Editors.Stubs
{
    /// <summary>An order as an edit names it.</summary>
    public interface IOrderStub
    {
        Guid Id { get; }
    }
}

namespace Resto.Front.Api.Editors
{
    /// <summary>Edits that IOperationService.SubmitChanges applies, in the order they were made.</summary>
    public interface IEditSession
    {
        void AddOrderExternalData(string key, string value, bool autoCommit, IOrderStub order);
        void SetDeliveryDelivered(IOrderStub order);
        void ChangeDeliveryActualDeliverTime(DateTime actualDeliverTime, IOrderStub order);
        void SetDeliveryCloseTime(DateTime closeTime, IOrderStub order);
    }

    public interface ISubmittedEntities
    {
    }
}

namespace Resto.Front.Api.Exceptions
{
    public class ConstraintViolationException : Exception
    {
        public ConstraintViolationException(string message) : base(message) { }
    }

    public class EntityAlreadyInUseException : Exception
    {
        public EntityAlreadyInUseException(string message) : base(message) { }
    }

    public class EntityModifiedException : Exception
    {
        public EntityModifiedException(string message) : base(message) { }
    }

    public class EntityNotFoundException : Exception
    {
        public EntityNotFoundException(string message) : base(message) { }
    }

    public class PaymentActionFailedException : Exception
    {
        public PaymentActionFailedException(string message) : base(message) { }
    }
}
