namespace UiPath.Web.Client20_4.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System.Runtime.Serialization;

    /// <summary>
    /// Defines values for RuntimesSortingPaginationFilterDirection; the members are those its serialization extension names.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum RuntimesSortingPaginationFilterDirection
    {
        [EnumMember(Value = "Asc")]
        Asc,
        [EnumMember(Value = "Desc")]
        Desc
    }
}
