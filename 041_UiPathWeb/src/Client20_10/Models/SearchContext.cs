namespace UiPath.Web.Client20_10.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System.Runtime.Serialization;

    /// <summary>
    /// Defines values for SearchContext; the members are those its serialization extension names.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum SearchContext
    {
        [EnumMember(Value = "All")]
        All,
        [EnumMember(Value = "Users")]
        Users,
        [EnumMember(Value = "Groups")]
        Groups
    }
}
