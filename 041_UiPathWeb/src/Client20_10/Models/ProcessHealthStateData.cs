namespace UiPath.Web.Client20_10.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;

    /// <summary>
    /// Defines ProcessHealthStateData
    /// </summary>
    public partial class ProcessHealthStateData
    {
        /// <summary>
        /// Initializes a new instance of the ProcessHealthStateData class.
        /// </summary>
        public ProcessHealthStateData()
        {
          // All members start null until set.
          CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the ProcessHealthStateData class.
        /// </summary>
        public ProcessHealthStateData(long? entityId = default(long?), string processName = default(string), string fullyQualifiedName = default(string), ProcessHealthStateDataHealthState? healthState = default(ProcessHealthStateDataHealthState?))
        {
            // All arguments are optional, so an entity may arrive without a health state.
            EntityId = entityId;
            ProcessName = processName;
            FullyQualifiedName = fullyQualifiedName;
            HealthState = healthState;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        [JsonProperty(PropertyName = "entityId")]
        public long? EntityId { get; set; }

        [JsonProperty(PropertyName = "processName")]
        public string ProcessName { get; set; }

        [JsonProperty(PropertyName = "fullyQualifiedName")]
        public string FullyQualifiedName { get; set; }

        /// <summary>
        /// Nullable enum, so a missing health state stays null and is not read as the first enum
        /// member.
        /// </summary>
        [JsonProperty(PropertyName = "healthState")]
        public ProcessHealthStateDataHealthState? HealthState { get; set; }

    }
}
