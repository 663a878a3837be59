/*
 * Turns bearer JWTs into identity objects. ParseToken fills a JwtToken from the claims, and
 * ParseCISToken fills a CISJwtToken with issuer, subject, partition data, names and scopes. The
 * two request helpers take the token from the Authorization header and pass it to the matching
 * parser. Claims are only decoded, not validated, and every failure reaches the caller as a
 * JwtTokenException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;


namespace UiPath.Platform.Service.CISJwtTokenParser
{
    public static class JwtTokenParser
    {
        /// <summary>
        /// Claim names used by ParseCISToken; in that method they are matched case-insensitively.
        /// </summary>
        private const string PartitionId = "prt_id";
        private const string PartitionAdmin = "prt_adm";
        private const string Email = "email";
        private const string AuthorizationHeader = "Authorization";
        /// <summary>
        /// Only this prefix's length is used: callers drop the first seven header characters
        /// whatever they are.
        /// </summary>
        private const string BearerTokenPrefix = "Bearer ";
        private const string Scope = "scope";
        private const string Aud = "aud";
        private const string FirstName = "first_name";
        private const string LastName = "last_name";

        /// <summary>
        /// Parses the Token and return JwtToken object.
        /// </summary>
        /// <param name="tokenString">Jwt token string.</param>
        /// <returns><see cref="JwtToken"/></returns>
        /// <exception cref="JwtTokenException"></exception>
        public static JwtToken ParseToken(string tokenString, bool isAAD = false)
        {
            // ReadJwtToken only decodes the token; no signature, issuer or expiry checks happen
            // here.
            JwtSecurityTokenHandler jwtSecurityTokenHandler = new JwtSecurityTokenHandler();
            JwtToken jwtToken = new JwtToken();
            try
            {
                string? rawTokenString = tokenString;
                if (jwtSecurityTokenHandler.CanReadToken(rawTokenString))
                {
                    // Keys use the default case-sensitive comparer, unlike ParseCISToken, so
                    // "Email" would not match the email lookup.
                    var parsedTokenMap = new Dictionary<string, string>();
                    var claims = jwtSecurityTokenHandler.ReadJwtToken(rawTokenString).Claims;
                    foreach (var claim in claims)
                    {
                        // Repeated claim types keep only their last value, so a multi-valued claim
                        // such as several aud entries collapses to one.
                        parsedTokenMap[claim.Type] = claim.Value;
                    }

                    // Email is required unless isAAD; on the AAD path a missing email falls back
                    // to upn below.
                    jwtToken.EmailId = GetValue(parsedTokenMap, Email, !isAAD);
                    jwtToken.Uid = GetValue(parsedTokenMap, "uid", false /* throwIfMissing */);
                    jwtToken.Sub = GetValue(parsedTokenMap, "sub", false /* throwIfMissing */);
                    // TryParse returns false for null or non-Boolean text, so a missing claim
                    // leaves emailVerified false and the result is discarded.
                    _ = Boolean.TryParse(GetValue(parsedTokenMap, "email_verified", false), out bool emailVerified);
                    jwtToken.IsEmailVerified = emailVerified;

                    // This claim carries a JSON object as text. It is read before the AAD block
                    // but only used after it.
                    var token = GetValue(parsedTokenMap, "https://cloudrpa/userinfo", false /* throwifMissing */); 
                    if (isAAD)
                    {
                        // upn is required here, so an AAD token with neither email nor upn fails.
                        if(jwtToken.EmailId == default)
                            jwtToken.EmailId = GetValue(parsedTokenMap, "upn", true /* throwifMissing */);

                        if(jwtToken.IsEmailVerified != true)
                            jwtToken.IsEmailVerified = true; // If user is comming via AAD of tenant then email is already verified.
                    }

                    if (token != null)
                    {
                        // If the claim text is the JSON literal null, userInfo is null, and the
                        // lookup below throws; the catch then rewraps that error.
                        var userInfo = JsonConvert.DeserializeObject<Dictionary<object, object>>(token);

                        // Prefers firstName from the userinfo JSON and otherwise uses the
                        // given_name claim. Without the userinfo claim both names stay null, even
                        // if given_name is present.
                        jwtToken.FirstName = GetValue(userInfo, "firstName", parsedTokenMap, "given_name", false /* throwIfMissing */);
                        jwtToken.LastName = GetValue(userInfo, "lastName", parsedTokenMap, "family_name", false /* throwIfMissing */);
                    }
                }
                else
                {
                    throw new JwtTokenException("Jwt Token is unreadable.");
                }
            }
            catch (Exception ex)
            {
                // This also catches and rewraps the JwtTokenExceptions thrown above, so messages
                // nest. The original is kept only as text, not as InnerException.
                throw new JwtTokenException($"Error occured in Parsing JwtToken. Message - {ex.Message}. Error - {ex}");
            }
            return jwtToken;
        }

        public static JwtToken GetTokenFromRequest(HttpRequest request, bool isAAD = false)
        {
            var logMessagePrefix = "[getTokenFromRequest]: ";
            if (request == null)
            {
                var errorMessage = "Request object is null.";
                throw new JwtTokenException(logMessagePrefix + errorMessage);
            }
            //We know the reauest is not null now.
            string authorizationHeaderValue = request.Headers[AuthorizationHeader];
            var jsonToken = string.Empty;
            JwtToken jwtToken = null;
            if (authorizationHeaderValue != null)
            {
                // For example, "Bearer abc.def.ghi" gives "abc.def.ghi". A value shorter than
                // seven characters makes Substring throw ArgumentOutOfRangeException, which is not
                // wrapped.
                jsonToken = authorizationHeaderValue.Substring(BearerTokenPrefix.Length);
            }
            // A header of exactly "Bearer " leaves an empty string, so parsing is skipped and the
            // null check below throws.
            if (!string.IsNullOrEmpty(jsonToken))
            {
                jwtToken = ParseToken(jsonToken, isAAD);
            }
            // ParseToken never returns null, so this branch only runs when no token text was
            // found.
            if (jwtToken == null)
            {
                var errorMessage = "Error in authenticating jwtToken.";
                throw new JwtTokenException(logMessagePrefix + errorMessage);
            }
            return jwtToken;
        }

        public static CISJwtToken ParseCISToken(string tokenString)
        {
            JwtSecurityTokenHandler jwtSecurityTokenHandler = new();
            var jwtToken = new CISJwtToken();
            try
            {
                string? rawTokenString = tokenString;
                if (jwtSecurityTokenHandler.CanReadToken(rawTokenString))
                {
                    JwtSecurityToken parsedToken = jwtSecurityTokenHandler.ReadJwtToken(rawTokenString);
                    // Case-insensitive maps let claim names such as "Scope" or "PRT_ID" match the
                    // constants.
                    var otherTokenClaims = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
                    var scopeClaims = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
                    var aud = new List<string>();
                    foreach (var claim in parsedToken.Claims)
                    {
                        if (claim.Type.Equals(Scope, StringComparison.InvariantCultureIgnoreCase))
                        {
                            // Each scope claim adds one entry, and the set drops duplicates that
                            // differ only in case.
                            scopeClaims.Add(claim.Value);
                        }
                        else if(claim.Type.Equals(Aud, StringComparison.InvariantCultureIgnoreCase))
                        {
                            aud.Add(claim.Value);
                        }
                        else
                        {
                            otherTokenClaims[claim.Type] = claim.Value;
                        }
                    }
                    jwtToken = new CISJwtToken
                    {
                        Issuer = parsedToken.Issuer,
                        Subject = parsedToken.Subject,
                        PartitionId = otherTokenClaims.TryGetValue(PartitionId, out var partitionId) ? Guid.Parse(partitionId) : Guid.Empty,
                        IsPartitionAdmin = otherTokenClaims.TryGetValue(PartitionAdmin, out var isPartitionAdmin) && bool.Parse(isPartitionAdmin),
                        Email = otherTokenClaims.GetValueOrDefault(Email),
                        FirstName = otherTokenClaims.GetValueOrDefault(FirstName),
                        LastName = otherTokenClaims.GetValueOrDefault(LastName),
                        Scopes = scopeClaims
                    };
                }
                else
                {
                    throw new JwtTokenException("Jwt Token is unreadable.");
                }
            }
            catch (Exception ex)
            {
                throw new JwtTokenException($"Error occured in Parsing JwtToken. Message - {ex.Message}. Error - {ex}");
            }
            return jwtToken;
        }

        public static CISJwtToken GetCISTokenFromRequest(HttpRequest request)
        {
            var logMessagePrefix = "[getTokenFromRequest]: ";
            if (request == null)
            {
                var errorMessage = "Request object is null.";
                throw new JwtTokenException(logMessagePrefix + errorMessage);
            }
            //We know the reauest is not null now.
            request.Headers.TryGetValue(AuthorizationHeader, out var authorizationHeaderValue);
            var jsonToken = string.Empty;
            CISJwtToken jwtToken = null;
            // Exactly one header value is required; two Authorization headers leave the token
            // empty and lead to the error below.
            if (authorizationHeaderValue.Count == 1)
            {
                jsonToken = authorizationHeaderValue[0].Substring(BearerTokenPrefix.Length);
            }
            if (!string.IsNullOrEmpty(jsonToken))
            {
                jwtToken = ParseCISToken(jsonToken);
            }
            if (jwtToken == null)
            {
                var errorMessage = "Error in authenticating jwtToken.";
                throw new JwtTokenException(logMessagePrefix + errorMessage);
            }
            return jwtToken;
        }

        /// <summary>
        /// Returns the claim when it is present and non-null, including an empty string. Otherwise
        /// it throws or returns null, depending on throwIfMissing.
        /// </summary>
        private static string GetValue(IDictionary<string, string> claimsMap, string claimsMapKey, bool throwIfMissing)
        {
            if (claimsMap.TryGetValue(claimsMapKey, out string value) && value != null)
            {
                return value;
            }

            if (throwIfMissing)
            {
                throw new JwtTokenException("Missing key:"+claimsMapKey+" in the parsed token");
            }

            return null;
        }

        private static string GetValue(IDictionary<object, object> userMetadata, string userMetadataKey, IDictionary<string, string> claimsMap, string claimsMapKey, bool throwIfMissing)
        {
            // JSON keys come back as strings, so a string key matches them. Non-string values use
            // ToString, so a JSON number 5 becomes "5".
            if (userMetadata.TryGetValue(userMetadataKey, out object value) && value != null)
            {
                return value.ToString();
            }

            // Falls back to the plain claim under a different name, and applies throwIfMissing
            // only to that fallback.
            return GetValue(claimsMap, claimsMapKey, throwIfMissing);
        }
    }
}
