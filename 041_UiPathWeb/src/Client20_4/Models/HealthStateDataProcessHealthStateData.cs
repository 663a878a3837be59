/*
 * Wraps a list of process health entries with a timestamp and a total count, serialized under
 * camelCase names, with each member nullable and unvalidated.
 */
namespace UiPath.Web.Client20_4.Models
{
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;

    public class HealthStateDataProcessHealthStateData
    {
        /// <summary>
        /// Initializes a new instance of the
        /// HealthStateDataProcessHealthStateData class.
        /// </summary>
        public HealthStateDataProcessHealthStateData() { }

        /// <summary>
        /// Initializes a new instance of the
        /// HealthStateDataProcessHealthStateData class.
        /// </summary>
        public HealthStateDataProcessHealthStateData(System.Collections.Generic.IList<EntityNullableDataProcessHealthStateData> data = default(System.Collections.Generic.IList<EntityNullableDataProcessHealthStateData>), System.DateTime? timeStamp = default(System.DateTime?), long? total = default(long?))
        {
            // Data, TimeStamp and Total are assigned independently; Total is not computed from the
            // list, so an empty or null Data can come with any Total.
            Data = data;
            TimeStamp = timeStamp;
            Total = total;
        }
        [JsonProperty(PropertyName = "data")]
        public System.Collections.Generic.IList<EntityNullableDataProcessHealthStateData> Data { get; set; }

        [JsonProperty(PropertyName = "timeStamp")]
        public System.DateTime? TimeStamp { get; set; }

        [JsonProperty(PropertyName = "total")]
        public long? Total { get; set; }

    }
}
