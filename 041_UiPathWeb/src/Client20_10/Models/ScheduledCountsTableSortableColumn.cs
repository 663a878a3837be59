namespace UiPath.Web.Client20_10.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System.Runtime.Serialization;

    /// <summary>
    /// Defines values for ScheduledCountsTableSortableColumn, the same values as ScheduledCountsSortingPaginationFilterOrderBy.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ScheduledCountsTableSortableColumn
    {
        [EnumMember(Value = "ProcessId")]
        ProcessId,
        [EnumMember(Value = "PackageName")]
        PackageName,
        [EnumMember(Value = "ProcessName")]
        ProcessName,
        [EnumMember(Value = "EnvironmentName")]
        EnvironmentName,
        [EnumMember(Value = "CountScheduled")]
        CountScheduled
    }
}
