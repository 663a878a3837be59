namespace UiPath.Web.Client20_10.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System.Runtime.Serialization;

    /// <summary>
    /// Defines values for FeatureDefinitionDtoScope; the members are those its serialization extension names.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum FeatureDefinitionDtoScope
    {
        [EnumMember(Value = "Edition")]
        Edition,
        [EnumMember(Value = "Tenant")]
        Tenant,
        [EnumMember(Value = "All")]
        All
    }
}
