/*
 * Translates the webhook task type enum to and from its member names. StringEnumConverter makes
 * Json.NET use those names, and the extensions mirror them by hand. The nullable overload passes
 * null through, and the other returns the name of each of the four members.
 * ParseBaseWebhookTaskDtoType reverses that mapping and returns null for text it does not know.
 */
namespace UiPath.Web.Client20_10.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;

    /// <summary>
    /// Defines values for BaseWebhookTaskDtoType.
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum BaseWebhookTaskDtoType
    {
        /// <summary>
        /// Values follow declaration order, from FormTask 0 through DocumentClassificationTask 3,
        /// so default(BaseWebhookTaskDtoType) is FormTask.
        /// </summary>
        FormTask,
        ExternalTask,
        DocumentValidationTask,
        DocumentClassificationTask
    }
    internal static class BaseWebhookTaskDtoTypeEnumExtension
    {
        internal static string ToSerializedValue(this BaseWebhookTaskDtoType? value)
        {
            return value == null ? null : value.Value.ToSerializedValue();
        }

        internal static string ToSerializedValue(this BaseWebhookTaskDtoType value)
        {
            switch( value )
            {
                case BaseWebhookTaskDtoType.FormTask:
                    return "FormTask";
                case BaseWebhookTaskDtoType.ExternalTask:
                    return "ExternalTask";
                case BaseWebhookTaskDtoType.DocumentValidationTask:
                    return "DocumentValidationTask";
                case BaseWebhookTaskDtoType.DocumentClassificationTask:
                    return "DocumentClassificationTask";
            }
            // An integer outside 0 to 3 cast to the enum, such as 7, falls through to null.
            return null;
        }

        internal static BaseWebhookTaskDtoType? ParseBaseWebhookTaskDtoType(this string value)
        {
            switch( value )
            {
                case "FormTask":
                    return BaseWebhookTaskDtoType.FormTask;
                case "ExternalTask":
                    return BaseWebhookTaskDtoType.ExternalTask;
                case "DocumentValidationTask":
                    return BaseWebhookTaskDtoType.DocumentValidationTask;
                case "DocumentClassificationTask":
                    return BaseWebhookTaskDtoType.DocumentClassificationTask;
            }
            // Names are compared ordinally and case-sensitively, so "formtask" or a null string
            // gives null.
            return null;
        }
    }
}
