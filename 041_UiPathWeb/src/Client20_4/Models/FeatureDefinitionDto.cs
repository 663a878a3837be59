/*
 * Carries one feature definition as a JSON object whose property names match the C# names in
 * PascalCase. Each member is nullable and unvalidated, so a payload that omits a field leaves it
 * null. Scope uses the enum type that FeatureDefinitionDtoScopeEnumExtension converts to and from
 * text.
 */
namespace UiPath.Web.Client20_4.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;

    public class FeatureDefinitionDto
    {
        /// <summary>
        /// Initializes a new instance of the FeatureDefinitionDto class.
        /// </summary>
        public FeatureDefinitionDto() { }

        /// <summary>
        /// Initializes a new instance of the FeatureDefinitionDto class.
        /// </summary>
        public FeatureDefinitionDto(string name = default(string), string displayName = default(string), string defaultValue = default(string), FeatureDefinitionDtoScope? scope = default(FeatureDefinitionDtoScope?), string id = default(string))
        {
            // Plain assignment with no checks; every argument defaults to null, so callers can set
            // any subset.
            Name = name;
            DisplayName = displayName;
            DefaultValue = defaultValue;
            Scope = scope;
            Id = id;
        }
        [JsonProperty(PropertyName = "Name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "DisplayName")]
        public string DisplayName { get; set; }

        [JsonProperty(PropertyName = "DefaultValue")]
        public string DefaultValue { get; set; }

        [JsonProperty(PropertyName = "Scope")]
        public FeatureDefinitionDtoScope? Scope { get; set; }

        [JsonProperty(PropertyName = "Id")]
        public string Id { get; set; }

    }
}
