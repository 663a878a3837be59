/*
 * Keeps in one place the short claim names written into issued JWTs, the IDP.* settings keys, and
 * the fixed protocol strings used by the identity provider code. Custom claims carry a uip_
 * prefix, while the standard ones use the registered short JWT names such as sub, aud and exp.
 * DefaultVersion is the fallback for IDP.Version when the settings provider has no value.
 */
using System;

namespace UiPath.Orchestrator.Security.IdentityProvider
{
    public static class IdentityProviderConstants
    {
        public static class ClaimTypes
        {
            public const string Audience = "aud";
            public const string AuthorizedParty = "azp";
            public const string IssuedAt = "iat";
            public const string Expiration = "exp";
            public const string Subject = "sub";
            /// <summary>
            /// The robot path of ClientCredentialsTokenIssuer uses this claim, ruid, instead of
            /// sub.
            /// </summary>
            public const string RobotUserId = "ruid";
            public const string Scope = "scp";
            public const string Email = "email";
            public const string Name = "name";
            public const string UiPathAccountId = "uip_acct";
            public const string UiPathTenantId = "uip_tid";
            public const string Version = "ver";
            public const string State = "state";
            public const string Nonce = "nonce";
            public const string Group = "uip_grp";
        }

        public static class Configuration
        {
            /// <summary>
            /// These strings match the literal keys that ConfigureIdentityProviderSettings reads,
            /// so renaming one here does not change what that class looks up.
            /// </summary>
            public const string CurrentTokenThumbprint = "IDP.CurrentTokenThumbprint";
            public const string PreviousTokenThumbprint = "IDP.PreviousTokenThumbprint";
            public const string SigningCertificate = "IDP.SigningCertificate";
            public const string Scope = "IDP.Scope";
            public const string Authority = "IDP.Authority";
            public const string Version = "IDP.Version";
            public const string ClientApplicationsSection = "ClientApplications";
        }

        public const string Bearer = "Bearer";
        public const string RS256TokenSigningAlgorithm = "RS256";
        public const string PublicSubjectType = "public";
        public const string TokenResponseType = "token";

        /// <summary>
        /// The version is created once and shared. ConfigureIdentityProviderSettings turns it into
        /// the string "1.0" as its default.
        /// </summary>
        public static Version DefaultVersion { get; } = new Version("1.0");
    }
}
