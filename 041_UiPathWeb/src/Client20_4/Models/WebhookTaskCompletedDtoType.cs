namespace UiPath.Web.Client20_4.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using System.Runtime.Serialization;

    /// <summary>
    /// Defines values for WebhookTaskCompletedDtoType, the same values as WebhookTaskAssignmentChangedDtoType.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum WebhookTaskCompletedDtoType
    {
        [EnumMember(Value = "DocumentValidationTask")]
        DocumentValidationTask,
        [EnumMember(Value = "ExternalTask")]
        ExternalTask,
        [EnumMember(Value = "FormTask")]
        FormTask
    }
}
