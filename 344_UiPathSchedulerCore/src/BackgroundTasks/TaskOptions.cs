/*
 * Adds optional start and cancel delays to the base options. Null values are left out of JSON, and
 * HasDefaultValues holds only when both are unset and the base reports defaults.
 */
using System;
using Newtonsoft.Json;

namespace UiPath.Scheduler.Core.BackgroundTasks
{
    public class TaskOptions : BaseTaskOptions
    {
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public TimeSpan? StartAfter { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public TimeSpan? CancelAfter { get; set; }

        public override bool HasDefaultValues => base.HasDefaultValues && StartAfter == null && CancelAfter == null;
    }
}
