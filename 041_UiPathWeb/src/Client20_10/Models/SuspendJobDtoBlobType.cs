namespace UiPath.Web.Client20_10.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System.Runtime.Serialization;

    /// <summary>
    /// Defines values for SuspendJobDtoBlobType; the members are those its serialization extension names.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum SuspendJobDtoBlobType
    {
        [EnumMember(Value = "None")]
        None,
        [EnumMember(Value = "Embedded")]
        Embedded
    }
}
