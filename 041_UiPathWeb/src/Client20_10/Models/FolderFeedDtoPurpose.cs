namespace UiPath.Web.Client20_10.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System.Runtime.Serialization;

    /// <summary>
    /// Defines values for FolderFeedDtoPurpose; the members are those its serialization extension names.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum FolderFeedDtoPurpose
    {
        [EnumMember(Value = "Undefined")]
        Undefined,
        [EnumMember(Value = "Processes")]
        Processes,
        [EnumMember(Value = "Libraries")]
        Libraries,
        [EnumMember(Value = "PersonalWorkspace")]
        PersonalWorkspace,
        [EnumMember(Value = "FolderHierarchy")]
        FolderHierarchy
    }
}
