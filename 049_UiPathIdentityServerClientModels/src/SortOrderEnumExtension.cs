/*
 * Converts sort direction values to their lowercase wire strings and parses them back. It uses the
 * same mapping as SortOrderDto, so both types serialize identically.
 */
namespace UiPath.IdentityServer.Client.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Extension methods for SortOrder.
    /// </summary>
    internal static partial class SortOrderEnumExtension
    {
        internal static string? ToSerializedValue(this SortOrder? value)
        {
            return value.HasValue ? value.Value.ToSerializedValue() : null;
        }
        
        /// <summary>
        /// An undefined numeric value returns null rather than throwing.
        /// </summary>
        internal static string ToSerializedValue(this SortOrder value)
        {
            return value switch
            {
                SortOrder.Asc => "asc",
                SortOrder.Desc => "desc",
                _ => null
            };
        }

        /// <summary>
        /// Requires an exact ordinal match, so "Desc" returns null.
        /// </summary>
        internal static SortOrder? ParseSortOrder(this string value)
        {
            return value switch
            {
                "asc" => SortOrder.Asc,
                "desc" => SortOrder.Desc,
                _ => null
            };
        }
    }
}
