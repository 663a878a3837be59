namespace UiPath.Web.Client20_10.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System.Runtime.Serialization;

    /// <summary>
    /// Defines values for RobotTableSortableColumn, the same values as RobotSortingPaginationFilterOrderBy.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum RobotTableSortableColumn
    {
        [EnumMember(Value = "RobotId")]
        RobotId,
        [EnumMember(Value = "RobotName")]
        RobotName,
        [EnumMember(Value = "RobotType")]
        RobotType,
        [EnumMember(Value = "RobotHostingType")]
        RobotHostingType
    }
}
