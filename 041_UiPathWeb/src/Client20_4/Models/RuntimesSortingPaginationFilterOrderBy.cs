namespace UiPath.Web.Client20_4.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System.Runtime.Serialization;

    /// <summary>
    /// Defines values for RuntimesSortingPaginationFilterOrderBy; the members are those its serialization extension names.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum RuntimesSortingPaginationFilterOrderBy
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
