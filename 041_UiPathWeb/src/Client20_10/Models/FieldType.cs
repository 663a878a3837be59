namespace UiPath.Web.Client20_10.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System.Runtime.Serialization;

    /// <summary>
    /// Defines values for FieldType; the members are those its serialization extension names.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum FieldType
    {
        [EnumMember(Value = "Text")]
        Text,
        [EnumMember(Value = "Number")]
        Number,
        [EnumMember(Value = "Date")]
        Date,
        [EnumMember(Value = "Name")]
        Name,
        [EnumMember(Value = "Address")]
        Address,
        [EnumMember(Value = "Keyword")]
        Keyword,
        [EnumMember(Value = "Set")]
        Set,
        [EnumMember(Value = "Boolean")]
        Boolean,
        [EnumMember(Value = "Table")]
        Table,
        [EnumMember(Value = "Internal")]
        Internal
    }
}
