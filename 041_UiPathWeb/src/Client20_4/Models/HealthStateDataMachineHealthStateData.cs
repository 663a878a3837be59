/*
 * Wraps a list of machine health entries together with a timestamp and a total count for JSON
 * exchange under camelCase names; every member is nullable and none is validated.
 */
namespace UiPath.Web.Client20_4.Models
{
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;

    public class HealthStateDataMachineHealthStateData
    {
        /// <summary>
        /// Initializes a new instance of the
        /// HealthStateDataMachineHealthStateData class.
        /// </summary>
        public HealthStateDataMachineHealthStateData() { }

        /// <summary>
        /// Initializes a new instance of the
        /// HealthStateDataMachineHealthStateData class.
        /// </summary>
        public HealthStateDataMachineHealthStateData(System.Collections.Generic.IList<EntityNullableDataMachineHealthStateData> data = default(System.Collections.Generic.IList<EntityNullableDataMachineHealthStateData>), System.DateTime? timeStamp = default(System.DateTime?), long? total = default(long?))
        {
            // Total is a separate long stored as supplied, and nothing here ties it to Data.Count,
            // so callers should not assume the two values match.
            Data = data;
            TimeStamp = timeStamp;
            Total = total;
        }
        [JsonProperty(PropertyName = "data")]
        public System.Collections.Generic.IList<EntityNullableDataMachineHealthStateData> Data { get; set; }

        [JsonProperty(PropertyName = "timeStamp")]
        public System.DateTime? TimeStamp { get; set; }

        [JsonProperty(PropertyName = "total")]
        public long? Total { get; set; }

    }
}
