namespace UiPath.IdentityServer.Client.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System.Runtime.Serialization;

    /// <summary>
    /// Defines values for SourceFilter; serialized as the names that SourceFilterEnumExtension maps.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum SourceFilter
    {
        [EnumMember(Value = "localUsers")]
        LocalUsers,
        [EnumMember(Value = "directoryUsers")]
        DirectoryUsers,
        [EnumMember(Value = "localGroups")]
        LocalGroups,
        [EnumMember(Value = "directoryGroups")]
        DirectoryGroups,
        [EnumMember(Value = "robotAccounts")]
        RobotAccounts,
        [EnumMember(Value = "applications")]
        Applications
    }
}
