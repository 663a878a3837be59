namespace UiPath.Web.Client20_10.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System.Runtime.Serialization;

    /// <summary>
    /// Defines values for ProcessTableSortableColumn; the members are those its serialization extension names.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ProcessTableSortableColumn
    {
        [EnumMember(Value = "ProcessId")]
        ProcessId,
        [EnumMember(Value = "ProcessName")]
        ProcessName,
        [EnumMember(Value = "EnvironmentName")]
        EnvironmentName
    }
}
