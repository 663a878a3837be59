/*
 * Holds three autoscaling settings, an idle timeout in minutes, a scale factor and a minimum
 * machine count, that Newtonsoft.Json maps to JSON fields of the same names.
 */
using Newtonsoft.Json;

namespace UiPath.Hypervisor.Client.Models
{
    public class AutoscalingProfile
    {
        /// <summary>
        /// Newtonsoft.Json builds the object through this constructor, then sets each property.
        /// </summary>
        public AutoscalingProfile()
        {
        }
        public AutoscalingProfile(int idleTimeoutMinutes, double allocationScaleFactor, int minMachinesAvailable)
        {
            IdleTimeoutMinutes = idleTimeoutMinutes;
            AllocationScaleFactor = allocationScaleFactor;
            MinMachinesAvailable = minMachinesAvailable;
        }

        [JsonProperty(PropertyName = "IdleTimeoutMinutes")]
        public int IdleTimeoutMinutes { get; set; }

        [JsonProperty(PropertyName = "AllocationScaleFactor")]
        public double AllocationScaleFactor { get; set; }

        [JsonProperty(PropertyName = "MinMachinesAvailable")]
        public int MinMachinesAvailable { get; set; }
    }
}
