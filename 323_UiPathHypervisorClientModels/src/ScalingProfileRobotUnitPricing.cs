using System.Runtime;
using global::Newtonsoft.Json;
using global::Newtonsoft.Json.Converters;


namespace UiPath.Hypervisor.Client.Models
{
    /// <summary>
    /// Represents the price in robot units for each scaling profile type
    /// </summary>
    public partial class ScalingProfileRobotUnitPricing
    {
        /// <summary>
        /// Initializes a new instance of the ScalingProfileRobotUnitPricing
        /// class.
        /// </summary>
        public ScalingProfileRobotUnitPricing() { }

        /// <summary>
        /// Initializes a new instance of the ScalingProfileRobotUnitPricing
        /// class.
        /// </summary>
        public ScalingProfileRobotUnitPricing(ScalingProfileType scalingProfile, int unit, string description = default(string), string text = default(string))
        {
            ScalingProfile = scalingProfile;
            Unit = unit;
            Description = description;
            Text = text;
        }

        [JsonProperty(PropertyName = "ScalingProfile")]
        public ScalingProfileType ScalingProfile { get; set; }

        [JsonProperty(PropertyName = "Unit")]
        public int Unit { get; set; }

        [JsonProperty(PropertyName = "Description")]
        public string Description { get; set; }

        [JsonProperty(PropertyName = "Text")]
        public string Text { get; set; }
    }
}
