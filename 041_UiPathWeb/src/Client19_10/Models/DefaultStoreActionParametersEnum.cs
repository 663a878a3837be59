namespace UiPath.Web.Client19_10.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System.Runtime.Serialization;

    /// <summary>
    /// Defines values for DefaultStoreActionParametersEnum; the members are those its serialization extension names.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum DefaultStoreActionParametersEnum
    {
        [EnumMember(Value = "AssetCredential")]
        AssetCredential,
        [EnumMember(Value = "RobotCredential")]
        RobotCredential
    }
}
