/*
 * Base shapes for dispatcher messages. Value messages carry an input fixed at construction.
 * Response messages carry a settable Response that a handler fills and the sender reads after
 * dispatch completes. Client messages add the UserIdentity of the requester.
 */
using Microsoft.Extensions.Hosting;

namespace UiPath.Service.Core
{
    #region Message types base classes

    public class ValueMessage<TValue> : IValueMessage<TValue>
    {
        public TValue Value { get; private set; }

        public ValueMessage(TValue value)
        {
            Value = value;
        }
    }

    public class ResponseMessage<TResponse> : IResponseMessage<TResponse>
    {
        public TResponse Response { get; set; }
    }

    /// <summary>
    /// Combines both shapes: an immutable Value as input plus a writable Response, so one object
    /// serves as both request and reply.
    /// </summary>
    public class ValueResponseMessage<TValue, TResponse> : ValueMessage<TValue>, IResponseMessage<TResponse>
    {
        public ValueResponseMessage(TValue value) : base(value)
        {
        }

        public TResponse Response { get; set; }
    }

    public class ClientMessage : IMessage
    {
        public Models.UserIdentity UserIdentity { get; }

        public ClientMessage(Models.UserIdentity user)
        {
            UserIdentity = user;
        }
    }

    public class ClientValueMessage<TValue> : ClientMessage, IValueMessage<TValue>
    {
        public TValue Value { get; private set; }

        public ClientValueMessage(Models.UserIdentity user, TValue value) : base(user)
        {
            Value = value;
        }
    }

    public class ClientResponseMessage<TResponse> : ClientMessage, IResponseMessage<TResponse>
    {
        public ClientResponseMessage(Models.UserIdentity user) : base(user)
        {
        }

        public TResponse Response { get; set; }
    }

    #endregion
}
