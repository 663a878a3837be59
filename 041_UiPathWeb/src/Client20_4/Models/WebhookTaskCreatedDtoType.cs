namespace UiPath.Web.Client20_4.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System.Runtime.Serialization;

    /// <summary>
    /// Defines values for WebhookTaskCreatedDtoType, the same values as WebhookTaskAssignmentChangedDtoType.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum WebhookTaskCreatedDtoType
    {
        [EnumMember(Value = "DocumentValidationTask")]
        DocumentValidationTask,
        [EnumMember(Value = "ExternalTask")]
        ExternalTask,
        [EnumMember(Value = "FormTask")]
        FormTask
    }
}
