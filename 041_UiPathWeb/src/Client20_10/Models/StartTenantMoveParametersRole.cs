namespace UiPath.Web.Client20_10.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System.Runtime.Serialization;

    /// <summary>
    /// Defines values for StartTenantMoveParametersRole; the members are those its serialization extension names.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum StartTenantMoveParametersRole
    {
        [EnumMember(Value = "Source")]
        Source,
        [EnumMember(Value = "Target")]
        Target
    }
}
