/*
 * Maps the task-creation priority enum to and from its name text. Newtonsoft's StringEnumConverter
 * writes the members by name in JSON, and the internal extensions give the same mapping directly.
 * Null and undeclared values serialize to null, and any string other than the four exact,
 * case-sensitive names parses to null.
 */
namespace UiPath.Web.Client20_10.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;

    /// <summary>
    /// Defines values for BaseTaskCreateRequestPriority.
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public enum BaseTaskCreateRequestPriority
    {
        /// <summary>
        /// No numbers are given, so declaration order sets Low 0, Medium 1, High 2 and Critical 3.
        /// default(BaseTaskCreateRequestPriority) is Low, and reordering would shift these numbers.
        /// </summary>
        Low,
        Medium,
        High,
        Critical
    }
    internal static class BaseTaskCreateRequestPriorityEnumExtension
    {
        internal static string ToSerializedValue(this BaseTaskCreateRequestPriority? value)
        {
            return value == null ? null : value.Value.ToSerializedValue();
        }

        internal static string ToSerializedValue(this BaseTaskCreateRequestPriority value)
        {
            switch( value )
            {
                case BaseTaskCreateRequestPriority.Low:
                    return "Low";
                case BaseTaskCreateRequestPriority.Medium:
                    return "Medium";
                case BaseTaskCreateRequestPriority.High:
                    return "High";
                case BaseTaskCreateRequestPriority.Critical:
                    return "Critical";
            }
            // Reached only for an integer outside 0 to 3 cast to the enum, such as 4, which gives
            // null.
            return null;
        }

        internal static BaseTaskCreateRequestPriority? ParseBaseTaskCreateRequestPriority(this string value)
        {
            switch( value )
            {
                case "Low":
                    return BaseTaskCreateRequestPriority.Low;
                case "Medium":
                    return BaseTaskCreateRequestPriority.Medium;
                case "High":
                    return BaseTaskCreateRequestPriority.High;
                case "Critical":
                    return BaseTaskCreateRequestPriority.Critical;
            }
            return null;
        }
    }
}
