/*
 * Maps the webhook task status enum to its three names and back. With StringEnumConverter the enum
 * appears in JSON by name. The extension methods return null for null, for undeclared integers and
 * for unmatched text, so any of their results can be null.
 */
namespace UiPath.Web.Client20_10.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;

    /// <summary>
    /// Defines values for BaseWebhookTaskDtoStatus.
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum BaseWebhookTaskDtoStatus
    {
        /// <summary>
        /// Unassigned, Pending and Completed are 0, 1 and 2 from their order, so
        /// default(BaseWebhookTaskDtoStatus) is Unassigned.
        /// </summary>
        Unassigned,
        Pending,
        Completed
    }
    internal static class BaseWebhookTaskDtoStatusEnumExtension
    {
        internal static string ToSerializedValue(this BaseWebhookTaskDtoStatus? value)
        {
            return value == null ? null : value.Value.ToSerializedValue();
        }

        internal static string ToSerializedValue(this BaseWebhookTaskDtoStatus value)
        {
            switch( value )
            {
                case BaseWebhookTaskDtoStatus.Unassigned:
                    return "Unassigned";
                case BaseWebhookTaskDtoStatus.Pending:
                    return "Pending";
                case BaseWebhookTaskDtoStatus.Completed:
                    return "Completed";
            }
            // An integer cast to the enum outside 0 to 2, such as 3, matches no case and gives
            // null.
            return null;
        }

        internal static BaseWebhookTaskDtoStatus? ParseBaseWebhookTaskDtoStatus(this string value)
        {
            switch( value )
            {
                case "Unassigned":
                    return BaseWebhookTaskDtoStatus.Unassigned;
                case "Pending":
                    return BaseWebhookTaskDtoStatus.Pending;
                case "Completed":
                    return BaseWebhookTaskDtoStatus.Completed;
            }
            // Case must match exactly, so "completed" returns null.
            return null;
        }
    }
}
