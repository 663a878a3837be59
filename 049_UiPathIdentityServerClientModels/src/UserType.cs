namespace UiPath.IdentityServer.Client.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System.Runtime.Serialization;

    /// <summary>
    /// Defines values for UserType; serialized as the names that UserTypeEnumExtension maps.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum UserType
    {
        [EnumMember(Value = "user")]
        User,
        [EnumMember(Value = "robot")]
        Robot,
        [EnumMember(Value = "directoryUser")]
        DirectoryUser,
        [EnumMember(Value = "directoryGroup")]
        DirectoryGroup,
        [EnumMember(Value = "robotAccount")]
        RobotAccount,
        [EnumMember(Value = "application")]
        Application
    }
}
