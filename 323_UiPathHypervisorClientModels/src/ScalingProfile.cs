using System;
using System.Runtime;
using global::Newtonsoft.Json;
using global::Newtonsoft.Json.Converters;


namespace UiPath.Hypervisor.Client.Models
{
    /// <summary>
    /// Represents a scaling profile
    /// </summary>
    public partial class ScalingProfile
    {
        /// <summary>
        /// Initializes a new instance of the ScalingProfile class.
        /// </summary>
        public ScalingProfile() { }

        /// <summary>
        /// Initializes a new instance of the ScalingProfile class.
        /// </summary>
        public ScalingProfile(System.Guid key, ScalingProfileType profileType, int? idleTimeoutMinutes = default(int?), int? minMachinesAvailable = default(int?), double? allocationScaleFactor = default(double?))
        {
            // Key and ProfileType are required; the three tuning values are nullable so a profile
            // can leave them to the service.
            Key = key;
            ProfileType = profileType;
            IdleTimeoutMinutes = idleTimeoutMinutes;
            MinMachinesAvailable = minMachinesAvailable;
            // A null factor is sent as absent, which differs from an explicit 0.0.
            AllocationScaleFactor = allocationScaleFactor;
        }

        /// <summary>
        /// Profile key used to determine which profile is applied to resource
        /// Olympus
        /// </summary>
        [JsonProperty(PropertyName = "Key")]
        public System.Guid Key { get; set; }

        /// <summary>
        /// Profile type describing where and how resource Olympus is scaled
        /// Possible values include: 'CostEfficient', 'Balanced', 'Fast',
        /// 'Always', 'Custom'
        /// </summary>
        [JsonProperty(PropertyName = "ProfileType")]
        public ScalingProfileType ProfileType { get; set; }

        /// <summary>
        /// Idle timeout defined in minutes until resource Olympus is removed
        /// </summary>
        [JsonProperty(PropertyName = "IdleTimeoutMinutes")]
        public int? IdleTimeoutMinutes { get; set; }

        /// <summary>
        /// Minimum machines to be available at all times without resources
        /// Olympus
        /// </summary>
        [JsonProperty(PropertyName = "MinMachinesAvailable")]
        public int? MinMachinesAvailable { get; set; }

        /// <summary>
        /// Allocation scale factor used to calculate new machines created when
        /// number of machines is is not enough
        /// </summary>
        [JsonProperty(PropertyName = "AllocationScaleFactor")]
        public double? AllocationScaleFactor { get; set; }
    }
}
