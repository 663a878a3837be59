/*
 * Defines the two sort directions and converts them to and from their exact text forms "Asc" and
 * "Desc". The EnumMember values and the switch statements use the same strings, so attribute-based
 * and hand-written conversion agree.
 */
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UiPath.Web.Client20_4.Models
{
    /// <summary>
    /// Defines values for ScheduledCountsSortingPaginationFilterDirection.
    /// </summary>
    public enum ScheduledCountsSortingPaginationFilterDirection
    {
        [global::System.Runtime.Serialization.EnumMember(Value = "Asc")]
        Asc,
        [global::System.Runtime.Serialization.EnumMember(Value = "Desc")]
        Desc
    }
    internal static class ScheduledCountsSortingPaginationFilterDirectionEnumExtension
    {
        internal static string ToSerializedValue(this ScheduledCountsSortingPaginationFilterDirection? value)
        {
            // A null direction maps to null. Otherwise the value is unwrapped and handed to the
            // non-nullable overload.
            return value == null ? null : value.Value.ToSerializedValue();
        }

        internal static string ToSerializedValue(this ScheduledCountsSortingPaginationFilterDirection value)
        {
            switch( value )
            {
                case ScheduledCountsSortingPaginationFilterDirection.Asc:
                    return @"Asc";
                case ScheduledCountsSortingPaginationFilterDirection.Desc:
                    return @"Desc";
            }
            // Reached only when a number that names no member, such as 2, has been cast to the
            // enum; the result is then null.
            return null;
        }

        internal static ScheduledCountsSortingPaginationFilterDirection? ParseScheduledCountsSortingPaginationFilterDirection(this string value)
        {
            switch( value )
            {
                case @"Asc":
                    return ScheduledCountsSortingPaginationFilterDirection.Asc;
                case @"Desc":
                    return ScheduledCountsSortingPaginationFilterDirection.Desc;
            }
            // Matching is exact and case-sensitive, so "asc", an unknown string or null all return
            // null rather than throwing.
            return null;
        }
    }
}
