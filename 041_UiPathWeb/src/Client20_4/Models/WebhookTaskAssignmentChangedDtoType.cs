namespace UiPath.Web.Client20_4.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System.Runtime.Serialization;

    /// <summary>
    /// Defines values for WebhookTaskAssignmentChangedDtoType; the members are those its serialization extension names.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum WebhookTaskAssignmentChangedDtoType
    {
        [EnumMember(Value = "DocumentValidationTask")]
        DocumentValidationTask,
        [EnumMember(Value = "ExternalTask")]
        ExternalTask,
        [EnumMember(Value = "FormTask")]
        FormTask
    }
}
