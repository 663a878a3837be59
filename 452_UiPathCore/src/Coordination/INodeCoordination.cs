/*
 * Contract for publish-subscribe messaging between nodes over named channels. Handlers receive a
 * string and a CoordinationMessage wrapping a typed payload. Subscribing and notifying each have
 * sync and async forms.
 */
using System;
using System.Threading.Tasks;

namespace UiPath.Core.Coordination
{
    public interface INodeCoordination
    {
        string CurrentNode { get; }

        void Subscribe<TPayload>(string channel, Action<string, CoordinationMessage<TPayload>> handler,
            SubscriptionOptions subscriptionOptions = null);

        Task SubscribeAsync<TPayload>(string channel, Action<string, CoordinationMessage<TPayload>> handler,
            SubscriptionOptions subscriptionOptions = null);

        Task UnsubscribeAsync(string channel);

        void Notify<TPayload>(string channel, TPayload value);

        Task NotifyAsync<TPayload>(string channel, TPayload value);
    }
}
