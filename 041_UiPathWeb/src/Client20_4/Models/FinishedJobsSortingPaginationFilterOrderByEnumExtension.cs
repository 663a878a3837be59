/*
 * Maps each of the six FinishedJobsSortingPaginationFilterOrderBy members to a string equal to its
 * own name and parses those strings back, with null marking an absent or unknown value in either
 * direction. Both switches list the same six names, so a member added to one switch must also be
 * added to the other for a value to survive the round trip.
 */
namespace UiPath.Web.Client20_4.Models
{
    internal static class FinishedJobsSortingPaginationFilterOrderByEnumExtension
    {
        internal static string ToSerializedValue(this FinishedJobsSortingPaginationFilterOrderBy? value)
        {
            // A null input returns null without reaching the switch; otherwise the underlying
            // value goes to the non-nullable overload.
            return value == null ? null : ((FinishedJobsSortingPaginationFilterOrderBy)value).ToSerializedValue();
        }

        internal static string ToSerializedValue(this FinishedJobsSortingPaginationFilterOrderBy value)
        {
            switch( value )
            {
                case FinishedJobsSortingPaginationFilterOrderBy.EndTime:
                    return "EndTime";
                case FinishedJobsSortingPaginationFilterOrderBy.Status:
                    return "Status";
                case FinishedJobsSortingPaginationFilterOrderBy.StartTime:
                    return "StartTime";
                case FinishedJobsSortingPaginationFilterOrderBy.Duration:
                    return "Duration";
                case FinishedJobsSortingPaginationFilterOrderBy.RobotName:
                    return "RobotName";
                case FinishedJobsSortingPaginationFilterOrderBy.MachineName:
                    return "MachineName";
            }
            // Reached by a cast value outside the six members, which serializes as null.
            return null;
        }

        internal static FinishedJobsSortingPaginationFilterOrderBy? ParseFinishedJobsSortingPaginationFilterOrderBy(this string value)
        {
            switch( value )
            {
                case "EndTime":
                    return FinishedJobsSortingPaginationFilterOrderBy.EndTime;
                case "Status":
                    return FinishedJobsSortingPaginationFilterOrderBy.Status;
                case "StartTime":
                    return FinishedJobsSortingPaginationFilterOrderBy.StartTime;
                case "Duration":
                    return FinishedJobsSortingPaginationFilterOrderBy.Duration;
                case "RobotName":
                    return FinishedJobsSortingPaginationFilterOrderBy.RobotName;
                case "MachineName":
                    return FinishedJobsSortingPaginationFilterOrderBy.MachineName;
            }
            // Comparison is ordinal and case-sensitive: "endtime" or "End Time" returns null.
            return null;
        }
    }
}
