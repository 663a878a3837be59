namespace UiPath.Web.Client20_10.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System.Runtime.Serialization;

    /// <summary>
    /// Defines values for ProcessScheduleDtoStopStrategy; the members are those its serialization extension names.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ProcessScheduleDtoStopStrategy
    {
        [EnumMember(Value = "SoftStop")]
        SoftStop,
        [EnumMember(Value = "Kill")]
        Kill
    }
}
