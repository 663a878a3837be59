namespace UiPath.Web.Client20_10.Models
{
    using Newtonsoft.Json;
    using System.Collections.Generic;

    /// <summary>
    /// Its named field is RobotState; the others are kept in <see cref="AdditionalProperties"/>.
    /// </summary>
    public partial class HeartbeatDto
    {
        public HeartbeatDto()
        {
            CustomInit();
        }

        public HeartbeatDto(HeartbeatDtoRobotState? robotState = default(HeartbeatDtoRobotState?))
        {
            RobotState = robotState;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        [JsonProperty(PropertyName = "robotState")]
        public HeartbeatDtoRobotState? RobotState { get; set; }

        /// <summary>
        /// The fields of this model that the sources do not name, kept as the service sends them
        /// and written back the same way.
        /// </summary>
        [JsonExtensionData]
        public IDictionary<string, object> AdditionalProperties { get; set; }
    }
}
