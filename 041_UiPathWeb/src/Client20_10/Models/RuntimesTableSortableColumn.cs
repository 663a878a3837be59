namespace UiPath.Web.Client20_10.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System.Runtime.Serialization;

    /// <summary>
    /// Defines values for RuntimesTableSortableColumn, the same values as RuntimesSortingPaginationFilterOrderBy.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum RuntimesTableSortableColumn
    {
        [EnumMember(Value = "MachineId")]
        MachineId,
        [EnumMember(Value = "MachineName")]
        MachineName,
        [EnumMember(Value = "TotalRuntimes")]
        TotalRuntimes,
        [EnumMember(Value = "ExecutingRuntimes")]
        ExecutingRuntimes
    }
}
