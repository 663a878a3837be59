namespace UiPath.Web.Client20_10.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System.Runtime.Serialization;

    /// <summary>
    /// Defines values for MaintenanceStateLogState; the members are those its serialization extension names.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum MaintenanceStateLogState
    {
        [EnumMember(Value = "None")]
        None,
        [EnumMember(Value = "Draining")]
        Draining,
        [EnumMember(Value = "Suspended")]
        Suspended
    }
}
