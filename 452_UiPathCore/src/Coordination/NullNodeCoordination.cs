/*
 * INodeCoordination that does nothing: subscribing never registers a handler, so handlers passed
 * in are never invoked, and notifying delivers nothing to anyone.
 */
using System;
using System.Threading.Tasks;

namespace UiPath.Core.Coordination
{
    /// <summary>
    /// Dummy implementation of <see cref="INodeCoordination"/> that does nothing.
    /// </summary>
    public class NullNodeCoordination : INodeCoordination
    {
        /// <summary>
        /// Has no setter and no initializer, so it is always null.
        /// </summary>
        public string CurrentNode { get; }

        public void Subscribe<TPayload>(string channel, Action<string, CoordinationMessage<TPayload>> handler, SubscriptionOptions subscriptionOptions = null)
        {
        }

        public Task SubscribeAsync<TPayload>(string channel, Action<string, CoordinationMessage<TPayload>> handler, SubscriptionOptions subscriptionOptions = null)
        {
            // The async members return an already completed Task, so callers that await them
            // continue at once.
            return Task.FromResult(0);
        }

        public Task UnsubscribeAsync(string channel)
        {
            return Task.FromResult(0);
        }

        public void Notify<TPayload>(string channel, TPayload value)
        {
        }

        public Task NotifyAsync<TPayload>(string channel, TPayload value)
        {
            return Task.FromResult(0);
        }
    }
}
