namespace UiPath.Web.Client20_4.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System.Runtime.Serialization;

    /// <summary>
    /// Defines values for ProcessingExceptionDtoType; the members are those its serialization extension names.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum ProcessingExceptionDtoType
    {
        [EnumMember(Value = "ApplicationException")]
        ApplicationException,
        [EnumMember(Value = "BusinessException")]
        BusinessException
    }
}
