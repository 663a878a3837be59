namespace UiPath.Web.Client20_10.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System.Runtime.Serialization;

    /// <summary>
    /// Defines values for FinishedJobsTableSortableColumn; the members are those its serialization extension names.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum FinishedJobsTableSortableColumn
    {
        [EnumMember(Value = "EndTime")]
        EndTime,
        [EnumMember(Value = "Status")]
        Status,
        [EnumMember(Value = "StartTime")]
        StartTime,
        [EnumMember(Value = "Duration")]
        Duration,
        [EnumMember(Value = "RobotName")]
        RobotName,
        [EnumMember(Value = "MachineName")]
        MachineName
    }
}
