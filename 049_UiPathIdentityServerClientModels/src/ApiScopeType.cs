namespace UiPath.IdentityServer.Client.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System.Runtime.Serialization;

    /// <summary>
    /// Defines values for ApiScopeType; serialized as the names that ApiScopeTypeEnumExtension maps.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ApiScopeType
    {
        [EnumMember(Value = "user")]
        User,
        [EnumMember(Value = "application")]
        Application,
        [EnumMember(Value = "userAndApplication")]
        UserAndApplication
    }
}
