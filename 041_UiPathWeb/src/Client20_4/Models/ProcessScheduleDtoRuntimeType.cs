namespace UiPath.Web.Client20_4.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System.Runtime.Serialization;

    /// <summary>
    /// Defines values for ProcessScheduleDtoRuntimeType; the members are those its serialization extension names.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ProcessScheduleDtoRuntimeType
    {
        [EnumMember(Value = "NonProduction")]
        NonProduction,
        [EnumMember(Value = "Attended")]
        Attended,
        [EnumMember(Value = "Unattended")]
        Unattended,
        [EnumMember(Value = "Studio")]
        Studio,
        [EnumMember(Value = "Development")]
        Development,
        [EnumMember(Value = "StudioX")]
        StudioX,
        [EnumMember(Value = "Headless")]
        Headless,
        [EnumMember(Value = "StudioPro")]
        StudioPro,
        [EnumMember(Value = "TestAutomation")]
        TestAutomation
    }
}
