/*
 * Converts TaskCreateRequestPriority values to and from their wire strings Low, Medium, High and
 * Critical. Both directions return null for anything outside those four, and the nullable overload
 * passes null through.
 */
using System.Runtime;
using Microsoft.Rest;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UiPath.DocumentUnderstanding.Persistence
{
    internal static class TaskCreateRequestPriorityEnumExtension
    {
        internal static string ToSerializedValue(this TaskCreateRequestPriority? value)
        {
            // A null input gives null; otherwise the call delegates to the non-nullable overload.
            return value == null ? null : value.Value.ToSerializedValue();
        }

        internal static string ToSerializedValue(this TaskCreateRequestPriority value)
        {
            switch( value )
            {
                case TaskCreateRequestPriority.Low:
                    return "Low";
                case TaskCreateRequestPriority.Medium:
                    return "Medium";
                case TaskCreateRequestPriority.High:
                    return "High";
                case TaskCreateRequestPriority.Critical:
                    return "Critical";
            }
            // Reached for a numeric value outside the four named members, for example
            // (TaskCreateRequestPriority)99.
            return null;
        }

        /// <summary>
        /// Matching is exact and case-sensitive: high, a padded " High", or a null string all
        /// return null.
        /// </summary>
        internal static TaskCreateRequestPriority? ParseTaskCreateRequestPriority(this string value)
        {
            switch( value )
            {
                case "Low":
                    return TaskCreateRequestPriority.Low;
                case "Medium":
                    return TaskCreateRequestPriority.Medium;
                case "High":
                    return TaskCreateRequestPriority.High;
                case "Critical":
                    return TaskCreateRequestPriority.Critical;
            }
            return null;
        }
    }
}
