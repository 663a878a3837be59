/*
 * Base event whose correlation id serializes as correlationId; ToString renders the runtime type
 * as JSON, so subclass properties appear too.
 */
using System;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Common.Messaging
{
    public abstract class EventBase: IEvent
    {
        [JsonProperty(PropertyName = "correlationId")]
        public Guid CorrelationId { get; set; }

        public override string ToString() => JsonConvert.SerializeObject(this);
    }
}
