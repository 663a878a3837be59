/*
 * Maps payload types to event metadata, and interceptor interface types to registered interceptor
 * types.
 */
using System;
using System.Collections.Generic;
using UiPath.Orchestrator.Webhooks.Interception;

namespace UiPath.Orchestrator.Webhooks.Configuration
{
    public interface IEventRegistry
    {
        IDictionary<Type, ICollection<Type>> Filters { get; }

        IReadOnlyDictionary<Type, EventMetadata> Types { get; }

        EventMetadata GetOrAdd(Type payloadType);
    }
}
