/*
 * Translates FinishedJobsSortingPaginationFilterDirection values to the strings Asc and Desc and
 * parses them back, returning null for anything it does not recognise.
 */
namespace UiPath.Web.Client20_4.Models
{
    internal static class FinishedJobsSortingPaginationFilterDirectionEnumExtension
    {
        internal static string ToSerializedValue(this FinishedJobsSortingPaginationFilterDirection? value)
        {
            // Null short-circuits to null; a present value is unwrapped and passed to the
            // non-nullable overload below.
            return value == null ? null : ((FinishedJobsSortingPaginationFilterDirection)value).ToSerializedValue();
        }

        internal static string ToSerializedValue(this FinishedJobsSortingPaginationFilterDirection value)
        {
            switch( value )
            {
                case FinishedJobsSortingPaginationFilterDirection.Asc:
                    return "Asc";
                case FinishedJobsSortingPaginationFilterDirection.Desc:
                    return "Desc";
            }
            // Any numeric value outside Asc and Desc lands here and yields null.
            return null;
        }

        internal static FinishedJobsSortingPaginationFilterDirection? ParseFinishedJobsSortingPaginationFilterDirection(this string value)
        {
            switch( value )
            {
                case "Asc":
                    return FinishedJobsSortingPaginationFilterDirection.Asc;
                case "Desc":
                    return FinishedJobsSortingPaginationFilterDirection.Desc;
            }
            // Parsing is exact and case-sensitive, so "asc" or a null string returns null.
            return null;
        }
    }
}
