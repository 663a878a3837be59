namespace UiPath.Web.Client20_10.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System.Runtime.Serialization;

    /// <summary>
    /// Defines values for RobotType, the same values as ToggleEnabledParametersRobotType.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum RobotType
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
