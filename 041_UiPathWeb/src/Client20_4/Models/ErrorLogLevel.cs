namespace UiPath.Web.Client20_4.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System.Runtime.Serialization;

    /// <summary>
    /// Defines values for ErrorLogLevel; the members are those its serialization extension names.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ErrorLogLevel
    {
        [EnumMember(Value = "Trace")]
        Trace,
        [EnumMember(Value = "Debug")]
        Debug,
        [EnumMember(Value = "Info")]
        Info,
        [EnumMember(Value = "Warn")]
        Warn,
        [EnumMember(Value = "Error")]
        Error,
        [EnumMember(Value = "Fatal")]
        Fatal
    }
}
