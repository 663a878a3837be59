/*
 * Converts partition status values to their lowercase wire strings and parses them back. The
 * nullable overload forwards any present value to the plain switch. Parsing uses the same three
 * pairs in reverse, so a round trip returns the starting value.
 */
namespace UiPath.IdentityServer.Client.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Extension methods for PartitionStatus.
    /// </summary>
    internal static partial class PartitionStatusEnumExtension
    {
        internal static string? ToSerializedValue(this PartitionStatus? value)
        {
            return value.HasValue ? value.Value.ToSerializedValue() : null;
        }
        
        internal static string ToSerializedValue(this PartitionStatus value)
        {
            return value switch
            {
                PartitionStatus.Active => "active",
                PartitionStatus.Deleted => "deleted",
                PartitionStatus.Inactive => "inactive",
                _ => null
            };
        }

        /// <summary>
        /// Matching is exact and case-sensitive, so "Active" yields null. A null string also falls
        /// through to the discard arm and yields null.
        /// </summary>
        internal static PartitionStatus? ParsePartitionStatus(this string value)
        {
            return value switch
            {
                "active" => PartitionStatus.Active,
                "deleted" => PartitionStatus.Deleted,
                "inactive" => PartitionStatus.Inactive,
                _ => null
            };
        }
    }
}
