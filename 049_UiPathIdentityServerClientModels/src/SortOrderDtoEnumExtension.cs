/*
 * Translates sort directions to "asc" or "desc" and back. The nullable overload passes through to
 * the plain switch, and null stands for absent or unknown values in both directions.
 */
namespace UiPath.IdentityServer.Client.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Extension methods for SortOrderDto.
    /// </summary>
    internal static partial class SortOrderDtoEnumExtension
    {
        internal static string? ToSerializedValue(this SortOrderDto? value)
        {
            return value.HasValue ? value.Value.ToSerializedValue() : null;
        }
        
        internal static string ToSerializedValue(this SortOrderDto value)
        {
            return value switch
            {
                SortOrderDto.Asc => "asc",
                SortOrderDto.Desc => "desc",
                _ => null
            };
        }

        /// <summary>
        /// Only the exact lowercase strings parse, so "ASC" or an empty string returns null.
        /// </summary>
        internal static SortOrderDto? ParseSortOrderDto(this string value)
        {
            return value switch
            {
                "asc" => SortOrderDto.Asc,
                "desc" => SortOrderDto.Desc,
                _ => null
            };
        }
    }
}
