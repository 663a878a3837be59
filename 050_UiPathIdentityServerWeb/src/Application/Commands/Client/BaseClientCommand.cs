/*
 * Client settings shared by the create and update commands, carried as plain values with no
 * validation of their own.
 */
using System.Collections.Generic;

namespace UiPath.IdentityServer.Web.Application.Commands.Client
{
    public abstract class BaseClientCommand
    {
        public string ClientId { get; set; }

        public string ClientName { get; set; }

        public string FrontChannelLogoutUri { get; set; }

        public bool AlwaysIncludeUserClaimsInIdToken { get; set; }

        public bool AlwaysSendClientClaims { get; set; }

        public bool RequireConsent { get; set; }

        public bool AllowOfflineAccess { get; set; }

        /// <summary>
        /// Token and code lifetimes are plain integers with no range check here.
        /// </summary>
        public int IdentityTokenLifetime { get; set; }

        public int AccessTokenLifetime { get; set; }

        public int AuthorizationCodeLifetime { get; set; }

        public int AbsoluteRefreshTokenLifetime { get; set; }

        public int SlidingRefreshTokenLifetime { get; set; }

        /// <summary>
        /// Secrets, grant types, URIs, CORS origins and scopes are string lists, and each stays
        /// null when it is not supplied.
        /// </summary>
        public List<string> ClientSecrets { get; set; }

        public List<string> AllowedGrantTypes { get; set; }

        public List<string> RedirectUris { get; set; }

        public List<string> PostLogoutRedirectUris { get; set; }

        public List<string> AllowedCorsOrigins { get; set; }

        public List<string> AllowedScopes { get; set; }
        
        /// <summary>
        /// The secret requirement, PKCE and browser token flags are independent booleans that
        /// default to false.
        /// </summary>
        public bool RequireClientSecret { get; set; }
        
        public bool RequirePkce { get; set; }
        
        public bool AllowAccessTokensViaBrowser { get; set; }
    }
}
