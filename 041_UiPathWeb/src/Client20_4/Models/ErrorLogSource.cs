namespace UiPath.Web.Client20_4.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System.Runtime.Serialization;

    /// <summary>
    /// Defines values for ErrorLogSource; the members are those its serialization extension names.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ErrorLogSource
    {
        [EnumMember(Value = "Robot")]
        Robot,
        [EnumMember(Value = "FailedJob")]
        FailedJob,
        [EnumMember(Value = "FailedQueueItem")]
        FailedQueueItem
    }
}
