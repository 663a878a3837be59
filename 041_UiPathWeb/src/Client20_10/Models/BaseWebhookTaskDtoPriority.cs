/*
 * Gives the webhook task priority enum its JSON text and the reverse mapping. The enum is
 * serialized by name through StringEnumConverter. ToSerializedValue returns the exact member name,
 * or null for a null or undeclared value. ParseBaseWebhookTaskDtoPriority accepts only the four
 * names as spelled and returns null for anything else.
 */
namespace UiPath.Web.Client20_10.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;

    /// <summary>
    /// Defines values for BaseWebhookTaskDtoPriority.
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum BaseWebhookTaskDtoPriority
    {
        /// <summary>
        /// Numbering is implicit: Low 0, Medium 1, High 2, Critical 3, so an unset value of this
        /// type reads as Low.
        /// </summary>
        Low,
        Medium,
        High,
        Critical
    }
    internal static class BaseWebhookTaskDtoPriorityEnumExtension
    {
        internal static string ToSerializedValue(this BaseWebhookTaskDtoPriority? value)
        {
            return value == null ? null : value.Value.ToSerializedValue();
        }

        internal static string ToSerializedValue(this BaseWebhookTaskDtoPriority value)
        {
            switch( value )
            {
                case BaseWebhookTaskDtoPriority.Low:
                    return "Low";
                case BaseWebhookTaskDtoPriority.Medium:
                    return "Medium";
                case BaseWebhookTaskDtoPriority.High:
                    return "High";
                case BaseWebhookTaskDtoPriority.Critical:
                    return "Critical";
            }
            return null;
        }

        internal static BaseWebhookTaskDtoPriority? ParseBaseWebhookTaskDtoPriority(this string value)
        {
            switch( value )
            {
                case "Low":
                    return BaseWebhookTaskDtoPriority.Low;
                case "Medium":
                    return BaseWebhookTaskDtoPriority.Medium;
                case "High":
                    return BaseWebhookTaskDtoPriority.High;
                case "Critical":
                    return BaseWebhookTaskDtoPriority.Critical;
            }
            // Text such as "low" or "Urgent" matches no case and yields null, not an exception.
            return null;
        }
    }
}
