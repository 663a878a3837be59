/*
 * Maps partition types to their wire strings and back. The nullable overload delegates to the
 * non-nullable one, and both directions share the same two pairs.
 */
namespace UiPath.IdentityServer.Client.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Extension methods for PartitionType.
    /// </summary>
    internal static partial class PartitionTypeEnumExtension
    {
        internal static string? ToSerializedValue(this PartitionType? value)
        {
            return value.HasValue ? value.Value.ToSerializedValue() : null;
        }
        
        /// <summary>
        /// Any value outside the two named members, such as one cast from an integer, yields null
        /// rather than throwing.
        /// </summary>
        internal static string ToSerializedValue(this PartitionType value)
        {
            return value switch
            {
                PartitionType.Host => "host",
                PartitionType.Organization => "organization",
                _ => null
            };
        }

        /// <summary>
        /// Case-sensitive, so "Host" gives null.
        /// </summary>
        internal static PartitionType? ParsePartitionType(this string value)
        {
            return value switch
            {
                "host" => PartitionType.Host,
                "organization" => PartitionType.Organization,
                _ => null
            };
        }
    }
}
