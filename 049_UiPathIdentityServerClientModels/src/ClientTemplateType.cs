namespace UiPath.IdentityServer.Client.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System.Runtime.Serialization;

    /// <summary>
    /// Defines values for ClientTemplateType; serialized as the names that ClientTemplateTypeEnumExtension maps.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ClientTemplateType
    {
        [EnumMember(Value = "machine")]
        Machine
    }
}
