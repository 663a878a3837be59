/*
 * Converts token usage modes to camelCase wire strings and back. The nullable overload pairs with
 * the plain switch, and anything outside the two known values maps to null.
 */
namespace UiPath.IdentityServer.Client.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Extension methods for TokenUsage.
    /// </summary>
    internal static partial class TokenUsageEnumExtension
    {
        internal static string? ToSerializedValue(this TokenUsage? value)
        {
            return value.HasValue ? value.Value.ToSerializedValue() : null;
        }
        
        /// <summary>
        /// OneTimeOnly serializes as "oneTimeOnly", keeping the inner capitals.
        /// </summary>
        internal static string ToSerializedValue(this TokenUsage value)
        {
            return value switch
            {
                TokenUsage.ReUse => "reUse",
                TokenUsage.OneTimeOnly => "oneTimeOnly",
                _ => null
            };
        }

        /// <summary>
        /// "reuse" in all lowercase returns null; only "reUse" parses.
        /// </summary>
        internal static TokenUsage? ParseTokenUsage(this string value)
        {
            return value switch
            {
                "reUse" => TokenUsage.ReUse,
                "oneTimeOnly" => TokenUsage.OneTimeOnly,
                _ => null
            };
        }
    }
}
