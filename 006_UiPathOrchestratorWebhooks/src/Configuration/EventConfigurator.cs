/*
 * Lets callers describe one event payload type fluently by changing the shared EventMetadata it
 * was built with and adding interceptor types to the registry's Filters map. Every method returns
 * the same instance, so calls can be chained, and each change applies at once to the objects
 * passed to the constructor.
 */
using System;
using UiPath.Orchestrator.Webhooks.Dto;
using UiPath.Orchestrator.Webhooks.Interception;

namespace UiPath.Orchestrator.Webhooks.Configuration
{
    internal class EventConfigurator<TPayload> : IEventConfigurator<TPayload>
        where TPayload : WebhookEventDto
    {
        private readonly IEventRegistry _registry;
        private readonly EventMetadata _meta;

        public EventConfigurator(
            IEventRegistry registry,
            EventMetadata meta)
        {
            _registry = registry;
            _meta = meta;
        }

        /// <summary>
        /// A null group keeps the metadata's current group, while the name is always replaced.
        /// </summary>
        public IEventConfigurator<TPayload> Named(string name, string group = null)
        {
            _meta.Name = name;
            _meta.Group = group ?? _meta.Group;
            return this;
        }

        public IEventConfigurator<TPayload> NotSubscribable()
        {
            _meta.Subscribable = false;
            return this;
        }

        public IEventConfigurator<TPayload> Intercept<TFilter>()
            where TFilter : IWebhookEventInterceptor<TPayload>
        {
            // The list is keyed by the interceptor interface for this payload, not by TFilter, so
            // every interceptor for the payload lands in one list in registration order,
            // duplicates included.
            Type payloadType = typeof(IWebhookEventInterceptor<TPayload>);
            if (!(_registry.Filters.TryGetValue(payloadType, out var list)))
            {
                list = new System.Collections.Generic.List<Type>();
                _registry.Filters.Add(payloadType, list);
            }

            list.Add(typeof(TFilter));
            return this;
        }

        public IEventConfigurator<TPayload> Source<TSourceProvider>()
        {
            throw new NotImplementedException();
        }
    }
}
