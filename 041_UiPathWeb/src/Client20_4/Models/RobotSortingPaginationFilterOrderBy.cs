namespace UiPath.Web.Client20_4.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System.Runtime.Serialization;

    /// <summary>
    /// Defines values for RobotSortingPaginationFilterOrderBy; the members are those its serialization extension names.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum RobotSortingPaginationFilterOrderBy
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
