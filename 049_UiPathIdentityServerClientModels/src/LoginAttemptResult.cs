namespace UiPath.IdentityServer.Client.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System.Runtime.Serialization;

    /// <summary>
    /// Defines values for LoginAttemptResult; serialized as the names that LoginAttemptResultEnumExtension maps.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum LoginAttemptResult
    {
        [EnumMember(Value = "success")]
        Success,
        [EnumMember(Value = "invalidPassword")]
        InvalidPassword,
        [EnumMember(Value = "userIsNotActive")]
        UserIsNotActive,
        [EnumMember(Value = "invalidUserNameTenancyName")]
        InvalidUserNameTenancyName,
        [EnumMember(Value = "tenantIsNotActive")]
        TenantIsNotActive,
        [EnumMember(Value = "userEmailIsNotConfirmed")]
        UserEmailIsNotConfirmed,
        [EnumMember(Value = "unknownExternalLogin")]
        UnknownExternalLogin,
        [EnumMember(Value = "lockedOut")]
        LockedOut,
        [EnumMember(Value = "externalFailedAuthentication")]
        ExternalFailedAuthentication,
        [EnumMember(Value = "adLogin")]
        AdLogin
    }
}
