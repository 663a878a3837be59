/*
 * Maps token expiration modes to "sliding" or "absolute" and back. The nullable overload hands any
 * present value to the plain switch, and unknown input in either direction becomes null.
 */
namespace UiPath.IdentityServer.Client.Models
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Extension methods for TokenExpiration.
    /// </summary>
    internal static partial class TokenExpirationEnumExtension
    {
        internal static string? ToSerializedValue(this TokenExpiration? value)
        {
            return value.HasValue ? value.Value.ToSerializedValue() : null;
        }
        
        internal static string ToSerializedValue(this TokenExpiration value)
        {
            return value switch
            {
                TokenExpiration.Sliding => "sliding",
                TokenExpiration.Absolute => "absolute",
                _ => null
            };
        }

        /// <summary>
        /// The strings must match exactly, so "Sliding" or a null string returns null, which
        /// callers receive as no value.
        /// </summary>
        internal static TokenExpiration? ParseTokenExpiration(this string value)
        {
            return value switch
            {
                "sliding" => TokenExpiration.Sliding,
                "absolute" => TokenExpiration.Absolute,
                _ => null
            };
        }
    }
}
