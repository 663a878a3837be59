namespace UiPath.Web.Client20_10.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System.Runtime.Serialization;

    /// <summary>
    /// Defines values for TaskCreateRequestType, the same values as TaskMetadataDtoType.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum TaskCreateRequestType
    {
        [EnumMember(Value = "FormTask")]
        FormTask,
        [EnumMember(Value = "ExternalTask")]
        ExternalTask,
        [EnumMember(Value = "DocumentValidationTask")]
        DocumentValidationTask,
        [EnumMember(Value = "DocumentClassificationTask")]
        DocumentClassificationTask
    }
}
