namespace UiPath.Web.Client20_4.Models
{
    using Newtonsoft.Json;
    using System.Collections.Generic;

    public partial class HealthStateDataRobotHealthStateData
    {
        public HealthStateDataRobotHealthStateData()
        {
            CustomInit();
        }

        public HealthStateDataRobotHealthStateData(IList<EntityNullableDataRobotHealthStateData> data = default(IList<EntityNullableDataRobotHealthStateData>), System.DateTime? timeStamp = default(System.DateTime?), long? total = default(long?))
        {
            Data = data;
            TimeStamp = timeStamp;
            Total = total;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        [JsonProperty(PropertyName = "data")]
        public IList<EntityNullableDataRobotHealthStateData> Data { get; set; }

        [JsonProperty(PropertyName = "timeStamp")]
        public System.DateTime? TimeStamp { get; set; }

        [JsonProperty(PropertyName = "total")]
        public long? Total { get; set; }
    }
}
