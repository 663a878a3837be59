using System.Runtime;
using global::Newtonsoft.Json;
using global::Newtonsoft.Json.Converters;


namespace UiPath.Hypervisor.Client.Models
{
    /// <summary>
    /// Represents the robot unit consumption information for each tenant
    /// </summary>
    public partial class TenantRobotUnitProperties
    {
        /// <summary>
        /// Initializes a new instance of the TenantRobotUnitProperties class.
        /// </summary>
        public TenantRobotUnitProperties() { }

        /// <summary>
        /// Initializes a new instance of the TenantRobotUnitProperties class.
        /// </summary>
        public TenantRobotUnitProperties(bool expired, int total, int used, int reusable, int available)
        {
            // All counts are plain ints with no consistency check, so Used plus Available need not
            // equal Total here.
            Expired = expired;
            Total = total;
            Used = used;
            Reusable = reusable;
            Available = available;
        }

        /// <summary>
        /// Expired is a non-nullable bool, so a missing field reads as false.
        /// </summary>
        [JsonProperty(PropertyName = "Expired")]
        public bool Expired { get; set; }

        [JsonProperty(PropertyName = "Total")]
        public int Total { get; set; }

        [JsonProperty(PropertyName = "Used")]
        public int Used { get; set; }

        [JsonProperty(PropertyName = "Reusable")]
        public int Reusable { get; set; }

        [JsonProperty(PropertyName = "Available")]
        public int Available { get; set; }
    }
}
