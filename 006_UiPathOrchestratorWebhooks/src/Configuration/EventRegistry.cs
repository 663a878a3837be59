/*
 * Keeps one EventMetadata per payload type and a map of interceptor types, both held in plain
 * dictionaries.
 */
using System.Collections.Generic;

namespace UiPath.Orchestrator.Webhooks.Configuration
{
    internal sealed class EventRegistry : IEventRegistry
    {
        private readonly Dictionary<System.Type, EventMetadata> _types;

        public IDictionary<System.Type, System.Collections.Generic.ICollection<System.Type>> Filters { get; } = new Dictionary<System.Type, System.Collections.Generic.ICollection<System.Type>>();

        public EventRegistry()
        {
            _types = new Dictionary<System.Type, EventMetadata>();
        }

        public IReadOnlyDictionary<System.Type, EventMetadata> Types => _types;

        /// <summary>
        /// Repeated calls for a type return the same object, so changes made through it persist in
        /// Types. A new entry is named with the type's ToString(), its full name, until something
        /// renames it.
        /// </summary>
        public EventMetadata GetOrAdd(System.Type payloadType)
        {
            if (!(_types.TryGetValue(payloadType, out EventMetadata meta)))
            {
                _types.Add(payloadType, meta = new EventMetadata
                {
                    PayloadType = payloadType,
                    Name = payloadType.ToString(),
                });
            }

            return meta;
        }
    }
}
