/*
 * Options for a task flow in which only CorrelationId is written by Json.NET; HasDefaultValues is
 * true while it is unset.
 */
using System;
using Newtonsoft.Json;

namespace UiPath.Scheduler.Core.TaskFlows
{
    public class TaskFlowOptions
    {
        [JsonIgnore]
        public string Name { get; set; }

        [JsonIgnore]
        public KeyValue TenantId { get; set; }

        public Guid? CorrelationId { get; set; }

        [JsonIgnore]
        public bool HasDefaultValues => !CorrelationId.HasValue;
    }
}
