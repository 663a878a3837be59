/*
 * Converts TaskDtoStatus values to and from the strings "Unassigned", "Pending" and "Completed",
 * mirroring the TaskDataDtoStatus conversions for this separate enum.
 */
namespace UiPath.Web.Client20_10.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;

    internal static class TaskDtoStatusEnumExtension
    {
        internal static string ToSerializedValue(this TaskDtoStatus? value)
        {
            // Null maps to null; a value is unwrapped and handed to the overload below.
            return value == null ? null : ((TaskDtoStatus)value).ToSerializedValue();
        }

        internal static string ToSerializedValue(this TaskDtoStatus value)
        {
            switch( value )
            {
                case TaskDtoStatus.Unassigned:
                    return "Unassigned";
                case TaskDtoStatus.Pending:
                    return "Pending";
                case TaskDtoStatus.Completed:
                    return "Completed";
            }
            // A value outside the three cases, such as an undefined integer cast to the enum,
            // yields null.
            return null;
        }

        internal static TaskDtoStatus? ParseTaskDtoStatus(this string value)
        {
            // Exact, case-sensitive match: "Completed" parses, but "completed" or null returns
            // null.
            switch( value )
            {
                case "Unassigned":
                    return TaskDtoStatus.Unassigned;
                case "Pending":
                    return TaskDtoStatus.Pending;
                case "Completed":
                    return TaskDtoStatus.Completed;
            }
            return null;
        }
    }
}
