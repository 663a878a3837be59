namespace UiPath.Web.Client20_4.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System.Runtime.Serialization;

    /// <summary>
    /// Defines values for QueuesSortingPaginationFilterDirection, the same values as RobotSortingPaginationFilterDirection.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum QueuesSortingPaginationFilterDirection
    {
        [EnumMember(Value = "Asc")]
        Asc,
        [EnumMember(Value = "Desc")]
        Desc
    }
}
