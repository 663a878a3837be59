/*
 * Converts TaskDataDtoStatus values to and from the wire strings Unassigned, Pending and
 * Completed. Any other value maps to null, and the nullable overload propagates null.
 */
using System.Runtime;
using Microsoft.Rest;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UiPath.DocumentUnderstanding.Persistence
{
    internal static class TaskDataDtoStatusEnumExtension
    {
        internal static string ToSerializedValue(this TaskDataDtoStatus? value)
        {
            return value == null ? null : value.Value.ToSerializedValue();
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
            // Reached for a numeric value outside the three named members.
            return null;
        }

        /// <summary>
        /// Matching is exact and case-sensitive, so pending or a null string returns null.
        /// </summary>
        internal static TaskDataDtoStatus? ParseTaskDataDtoStatus(this string value)
        {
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
