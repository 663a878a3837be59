/*
 * Reads typed claims from a JWT payload, returning default(T) when the payload is missing.
 */
using System.IdentityModel.Tokens.Jwt;

namespace UiPath.Semantic.Activities.Extensions
{
    internal static class JwtExtensions
    {
        public static T GetFromPayload<T>(this JwtSecurityToken token, string key)
        {
            if (token.Payload == null)
            {
                return default;
            }

            return token.Payload.Get<T>(key);
        }

        public static T Get<T>(this JwtPayload payload, string key)
        {
            if (payload == null)
            {
                return default;
            }

            // A missing key leaves value null, which casts to null for reference types. A present
            // value is cast directly, so T must match its stored type.
            payload.TryGetValue(key, out var value);
            return (T)value;
        }
    }
}
