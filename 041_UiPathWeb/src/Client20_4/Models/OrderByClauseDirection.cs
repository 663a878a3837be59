namespace UiPath.Web.Client20_4.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System.Runtime.Serialization;

    /// <summary>
    /// Defines values for OrderByClauseDirection; the members are those its serialization extension names.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum OrderByClauseDirection
    {
        [EnumMember(Value = "Ascending")]
        Ascending,
        [EnumMember(Value = "Descending")]
        Descending
    }
}
