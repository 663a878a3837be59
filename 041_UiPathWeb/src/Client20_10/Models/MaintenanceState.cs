namespace UiPath.Web.Client20_10.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System.Runtime.Serialization;

    /// <summary>
    /// Defines values for MaintenanceState; the members are those its serialization extension names.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum MaintenanceState
    {
        [EnumMember(Value = "None")]
        None,
        [EnumMember(Value = "Draining")]
        Draining,
        [EnumMember(Value = "Suspended")]
        Suspended
    }
}
