/*
 * Converts TaskMetadataDtoPriority values to and from the four strings "Low", "Medium", "High" and
 * "Critical". Null stands for an absent or unrecognised value in both directions.
 */
namespace UiPath.Web.Client20_10.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;

    internal static class TaskMetadataDtoPriorityEnumExtension
    {
        internal static string ToSerializedValue(this TaskMetadataDtoPriority? value)
        {
            // A null priority returns null without reaching the switch below.
            return value == null ? null : ((TaskMetadataDtoPriority)value).ToSerializedValue();
        }

        internal static string ToSerializedValue(this TaskMetadataDtoPriority value)
        {
            switch( value )
            {
                case TaskMetadataDtoPriority.Low:
                    return "Low";
                case TaskMetadataDtoPriority.Medium:
                    return "Medium";
                case TaskMetadataDtoPriority.High:
                    return "High";
                case TaskMetadataDtoPriority.Critical:
                    return "Critical";
            }
            // Hit when the value is none of the four cases, such as an undefined integer cast to
            // the enum, and returns null.
            return null;
        }

        internal static TaskMetadataDtoPriority? ParseTaskMetadataDtoPriority(this string value)
        {
            // Case-sensitive: "High" parses, while "high", "Urgent" or null give null.
            switch( value )
            {
                case "Low":
                    return TaskMetadataDtoPriority.Low;
                case "Medium":
                    return TaskMetadataDtoPriority.Medium;
                case "High":
                    return TaskMetadataDtoPriority.High;
                case "Critical":
                    return TaskMetadataDtoPriority.Critical;
            }
            return null;
        }
    }
}
