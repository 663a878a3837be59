/*
 * Describes one feature setting as JSON with PascalCase names: a name, a display label, the
 * current value held as a string, a tooltip and an editability flag. No member is validated, and
 * each is a reference or nullable type, so any field omitted from a payload arrives as null.
 */
namespace UiPath.Web.Client20_4.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;

    public class FeatureSettingDto
    {
        /// <summary>
        /// Initializes a new instance of the FeatureSettingDto class.
        /// </summary>
        public FeatureSettingDto() { }

        /// <summary>
        /// Initializes a new instance of the FeatureSettingDto class.
        /// </summary>
        public FeatureSettingDto(string name = default(string), string displayName = default(string), string value = default(string), string tooltip = default(string), bool? notEditable = default(bool?))
        {
            Name = name;
            DisplayName = displayName;
            Value = value;
            Tooltip = tooltip;
            NotEditable = notEditable;
        }
        [JsonProperty(PropertyName = "Name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "DisplayName")]
        public string DisplayName { get; set; }

        [JsonProperty(PropertyName = "Value")]
        public string Value { get; set; }

        [JsonProperty(PropertyName = "Tooltip")]
        public string Tooltip { get; set; }

        /// <summary>
        /// Three states are possible: true, false, or null when the payload omits the field, and
        /// callers must decide how to treat null.
        /// </summary>
        [JsonProperty(PropertyName = "NotEditable")]
        public bool? NotEditable { get; set; }

    }
}
