using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UiPath.Orchestrator.Application.Dto.Queues;
using UiPath.Orchestrator.DataContracts.Queues;

namespace UiPath.Orchestrator.Application.Dto.Events.Wrappers
{
    /// <summary>
    /// The item of a queue item event; its content and output are left out while large data is
    /// ignored.
    /// </summary>
    [JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.DefaultNamingStrategy))]
    public class QueueItemSimpleEventDto
    {
        private readonly QueueItemDto _item;
        private bool _ignoreLargeData;

        public QueueItemSimpleEventDto(QueueItemDto item)
        {
            _item = item ?? throw new ArgumentNullException(nameof(item));
        }

        public long Id => _item.Id;
        public Guid Key => _item.Key;
        public string Reference => _item.Reference;
        public long QueueDefinitionId => _item.QueueDefinitionId;
        public ProcessingStatus Status => _item.Status;
        public Priority Priority => _item.Priority;
        public int RetryNumber => _item.RetryNumber;
        public IDictionary<string, object> SpecificContent => _ignoreLargeData ? null : _item.SpecificContent?.DynamicProperties;
        public IDictionary<string, object> Output => _ignoreLargeData ? null : _item.Output?.DynamicProperties;

        public void IgnoreLargeData(bool ignoreLargeData)
        {
            _ignoreLargeData = ignoreLargeData;
        }
    }
}
