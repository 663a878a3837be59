/*
 * Carries the price of one cost profile as an integer unit, plus optional description and text
 * strings, serialized through Newtonsoft.Json.
 */
using Newtonsoft.Json;

namespace UiPath.Hypervisor.Client.Models
{
    public class CostProfilePricingDto
    {
        public CostProfilePricingDto()
        {
        }
        /// <summary>
        /// Only the profile and unit are required; description and text default to null when left
        /// out.
        /// </summary>
        public CostProfilePricingDto(CostProfile costProfile, int unit, string description = default, string text = default)
        {
            this.CostProfile = costProfile;
            Unit = unit;
            Description = description;
            Text = text;
        }

        [Newtonsoft.Json.JsonPropertyAttribute(PropertyName = "CostProfile")]
        public CostProfile CostProfile { get; set; }

        /// <summary>
        /// The attribute fixes the JSON name, so renaming the property keeps the wire format.
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute(PropertyName = "Unit")]
        public int Unit { get; set; }

        /// <summary>
        /// Gets or sets description for the cost profile
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute(PropertyName = "Description")]
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets text for the cost profile
        /// </summary>
        [Newtonsoft.Json.JsonPropertyAttribute(PropertyName = "Text")]
        public string Text { get; set; }
    }
}
