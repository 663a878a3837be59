namespace UiPath.Web.Client20_4.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System.Runtime.Serialization;

    /// <summary>
    /// Defines values for ProcessCountsSortingPaginationFilterOrderBy; the members are those its serialization extension names.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ProcessCountsSortingPaginationFilterOrderBy
    {
        [EnumMember(Value = "ProcessId")]
        ProcessId,
        [EnumMember(Value = "PackageName")]
        PackageName,
        [EnumMember(Value = "ProcessName")]
        ProcessName,
        [EnumMember(Value = "EnvironmentName")]
        EnvironmentName,
        [EnumMember(Value = "CountExecuting")]
        CountExecuting
    }
}
