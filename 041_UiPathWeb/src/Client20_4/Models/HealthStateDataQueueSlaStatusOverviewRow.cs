/*
 * Wraps a list of queue SLA status overview rows with a timestamp and a total count for JSON
 * exchange under camelCase names; all members are nullable and none is validated.
 */
namespace UiPath.Web.Client20_4.Models
{
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;

    public class HealthStateDataQueueSlaStatusOverviewRow
    {
        /// <summary>
        /// Initializes a new instance of the
        /// HealthStateDataQueueSlaStatusOverviewRow class.
        /// </summary>
        public HealthStateDataQueueSlaStatusOverviewRow() { }

        /// <summary>
        /// Initializes a new instance of the
        /// HealthStateDataQueueSlaStatusOverviewRow class.
        /// </summary>
        public HealthStateDataQueueSlaStatusOverviewRow(System.Collections.Generic.IList<EntityNullableDataQueueSlaStatusOverviewRow> data = default(System.Collections.Generic.IList<EntityNullableDataQueueSlaStatusOverviewRow>), System.DateTime? timeStamp = default(System.DateTime?), long? total = default(long?))
        {
            // The constructor only assigns; Total is carried apart from Data, so code reading it
            // must not treat it as the length of this list.
            Data = data;
            TimeStamp = timeStamp;
            Total = total;
        }
        [JsonProperty(PropertyName = "data")]
        public System.Collections.Generic.IList<EntityNullableDataQueueSlaStatusOverviewRow> Data { get; set; }

        [JsonProperty(PropertyName = "timeStamp")]
        public System.DateTime? TimeStamp { get; set; }

        [JsonProperty(PropertyName = "total")]
        public long? Total { get; set; }

    }
}
