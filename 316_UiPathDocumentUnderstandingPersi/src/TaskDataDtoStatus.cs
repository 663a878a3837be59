using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace UiPath.DocumentUnderstanding.Persistence
{
    /// <summary>
    /// Defines values for TaskDataDtoStatus.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum TaskDataDtoStatus
    {
        [EnumMember(Value = "Unassigned")]
        Unassigned,
        [EnumMember(Value = "Pending")]
        Pending,
        [EnumMember(Value = "Completed")]
        Completed
    }
}
