/*
 * Lists the five fields that scheduled-count results can be ordered by, with helpers that turn
 * each member into its text name and parse such a name back. Both helpers use the member names
 * verbatim, and these are also the EnumMember values. A round trip through ToSerializedValue and
 * the parse method therefore returns the same member.
 */
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UiPath.Web.Client20_4.Models
{
    /// <summary>
    /// Defines values for ScheduledCountsSortingPaginationFilterOrderBy.
    /// </summary>
    public enum ScheduledCountsSortingPaginationFilterOrderBy
    {
        /// <summary>
        /// With no explicit values, members take 0 to 4 in declaration order. Inserting or
        /// reordering members changes the number that any cast or integer form carries.
        /// </summary>
        [global::System.Runtime.Serialization.EnumMember(Value = "ProcessId")]
        ProcessId,
        [global::System.Runtime.Serialization.EnumMember(Value = "PackageName")]
        PackageName,
        [global::System.Runtime.Serialization.EnumMember(Value = "ProcessName")]
        ProcessName,
        [global::System.Runtime.Serialization.EnumMember(Value = "EnvironmentName")]
        EnvironmentName,
        [global::System.Runtime.Serialization.EnumMember(Value = "CountScheduled")]
        CountScheduled
    }
    internal static class ScheduledCountsSortingPaginationFilterOrderByEnumExtension
    {
        internal static string ToSerializedValue(this ScheduledCountsSortingPaginationFilterOrderBy? value)
        {
            // Null in gives null out. A present value is forwarded through .Value to the
            // non-nullable overload below.
            return value == null ? null : value.Value.ToSerializedValue();
        }

        internal static string ToSerializedValue(this ScheduledCountsSortingPaginationFilterOrderBy value)
        {
            switch( value )
            {
                case ScheduledCountsSortingPaginationFilterOrderBy.ProcessId:
                    return @"ProcessId";
                case ScheduledCountsSortingPaginationFilterOrderBy.PackageName:
                    return @"PackageName";
                case ScheduledCountsSortingPaginationFilterOrderBy.ProcessName:
                    return @"ProcessName";
                case ScheduledCountsSortingPaginationFilterOrderBy.EnvironmentName:
                    return @"EnvironmentName";
                case ScheduledCountsSortingPaginationFilterOrderBy.CountScheduled:
                    return @"CountScheduled";
            }
            // Only a value outside 0 to 4, produced by an explicit cast, falls through to this
            // null.
            return null;
        }

        internal static ScheduledCountsSortingPaginationFilterOrderBy? ParseScheduledCountsSortingPaginationFilterOrderBy(this string value)
        {
            switch( value )
            {
                case @"ProcessId":
                    return ScheduledCountsSortingPaginationFilterOrderBy.ProcessId;
                case @"PackageName":
                    return ScheduledCountsSortingPaginationFilterOrderBy.PackageName;
                case @"ProcessName":
                    return ScheduledCountsSortingPaginationFilterOrderBy.ProcessName;
                case @"EnvironmentName":
                    return ScheduledCountsSortingPaginationFilterOrderBy.EnvironmentName;
                case @"CountScheduled":
                    return ScheduledCountsSortingPaginationFilterOrderBy.CountScheduled;
            }
            // The switch uses ordinal, case-sensitive equality, so "processId" returns null. A
            // null string also matches no case and returns null.
            return null;
        }
    }
}
