/*
 * Converts TaskDataDtoStatus values to and from their exact string names "Unassigned", "Pending"
 * and "Completed", with null standing for an absent or unrecognised value.
 */
namespace UiPath.Web.Client20_10.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;

    internal static class TaskDataDtoStatusEnumExtension
    {
        internal static string ToSerializedValue(this TaskDataDtoStatus? value)
        {
            // A null status yields null; otherwise the value is unwrapped and passed to the
            // non-nullable overload.
            return value == null ? null : ((TaskDataDtoStatus)value).ToSerializedValue();
        }

        internal static string ToSerializedValue(this TaskDataDtoStatus value)
        {
            switch( value )
            {
                case TaskDataDtoStatus.Unassigned:
                    return "Unassigned";
                case TaskDataDtoStatus.Pending:
                    return "Pending";
                case TaskDataDtoStatus.Completed:
                    return "Completed";
            }
            // Reached when the value matches none of the three cases, such as an undefined integer
            // cast to the enum, and yields null.
            return null;
        }

        internal static TaskDataDtoStatus? ParseTaskDataDtoStatus(this string value)
        {
            // Matching is exact and case-sensitive, so "pending" or a null string returns null.
            switch( value )
            {
                case "Unassigned":
                    return TaskDataDtoStatus.Unassigned;
                case "Pending":
                    return TaskDataDtoStatus.Pending;
                case "Completed":
                    return TaskDataDtoStatus.Completed;
            }
            return null;
        }
    }
}
