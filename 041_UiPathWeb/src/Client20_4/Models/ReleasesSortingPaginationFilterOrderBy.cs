namespace UiPath.Web.Client20_4.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System.Runtime.Serialization;

    /// <summary>
    /// Defines values for ReleasesSortingPaginationFilterOrderBy, the same values as ProcessTableSortableColumn.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ReleasesSortingPaginationFilterOrderBy
    {
        [EnumMember(Value = "ProcessId")]
        ProcessId,
        [EnumMember(Value = "ProcessName")]
        ProcessName,
        [EnumMember(Value = "EnvironmentName")]
        EnvironmentName
    }
}
