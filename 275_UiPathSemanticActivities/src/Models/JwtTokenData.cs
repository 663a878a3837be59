/*
 * Turns a raw JWT string into a token with its expiration plus user info read from its claims.
 * Create is the entry point: it returns null for blank input, while CreateInternal parses the
 * token, reads the name and email claims, derives the expiration from exp, and returns null after
 * tracing any exception. One handler is created lazily and reused by later calls.
 */
using System.Diagnostics;
using System.IdentityModel.Tokens.Jwt;

using UiPath.Semantic.Activities.Extensions;

namespace UiPath.Semantic.Activities.Models
{
    internal class JwtTokenData
    {
        #region Properties

        private static JwtSecurityTokenHandler s_jwtSecurity;

        public JwtTokenData(string token,
                            UserInfo userInfo,
                            DateTimeOffset expiration,
                            DateTimeOffset issuedAt,
                            string issuer)
        {
            Token = new TokenWithExpiration()
            {
                Value = token,
                Expiration = expiration,
                IssuedAt = issuedAt,
                Issuer = issuer
            };

            UserInfo = userInfo;
        }

        public TokenWithExpiration Token { get; }

        public UserInfo UserInfo { get; }
        #endregion

        #region Public Methods

        public static JwtTokenData Create(string token)
        {
            // Blank or whitespace tokens return null before any parsing, so callers get null both
            // here and when parsing fails.
            return string.IsNullOrWhiteSpace(token) ? null : CreateInternal(token);
        }
        #endregion

        #region Private Methods

        private static JwtTokenData CreateInternal(string token)
        {
            try
            {
                var jwtToken = GetJwtSecurityTokenHandler().ReadJwtToken(token);

                var userInfo = GetUserInfo(jwtToken);

                // Expiration stays at DateTimeOffset.MaxValue unless exp is positive. exp counts
                // seconds since the Unix epoch, so a value of 3600 becomes one hour past the
                // epoch.
                var expiration = DateTimeOffset.MaxValue;
                var expClaim = jwtToken.GetFromPayload<long>("exp"); //Expiration time in seconds
                if (expClaim > 0)
                {
                    expiration = DateTimeOffset.FromUnixTimeSeconds(expClaim);
                }

                return new JwtTokenData(token, userInfo, expiration, jwtToken.IssuedAt, jwtToken.Issuer);
            }
            catch (Exception ex)
            {
                ex.Trace(TraceEventType.Error);
                return null;
            }
        }

        private static JwtSecurityTokenHandler GetJwtSecurityTokenHandler()
        {
            // Creates the handler on first use and returns that same instance afterwards.
            return s_jwtSecurity ?? (s_jwtSecurity = new JwtSecurityTokenHandler());
        }

        private static UserInfo GetUserInfo(JwtSecurityToken token)
        {
            var firstName = token.GetFromPayload<string>("first_name");
            var lastName = token.GetFromPayload<string>("last_name");
            var email = token.GetFromPayload<string>("email");

            // Every user built from a token is marked IsLoggedInAssistant.
            return new UserInfo(firstName, lastName, email)
            {
                IsLoggedInAssistant = true
            };
        }
        #endregion
    }
}
