/*
 * Builds the fixed set of OAuth 2.0 and OpenID Connect client registrations, plus one extra API
 * resource, that IdentityServer4 can load as in-memory configuration. Both static methods build
 * new objects on every call and share no state, so callers may invoke them in any order. The
 * clients differ mainly in grant type. Server-to-server clients use client credentials, browser
 * and native apps use hybrid, authorization code with PKCE or implicit flows, and one client uses
 * a custom delegation grant. That delegation client names another client of this list by id, and
 * asks only for the scope that GetTempApiResources defines.
 */
using IdentityServer4;
using IdentityServer4.Models;
using System;
using System.Collections.Generic;
using System.IO;
using static UiPath.IdentityServer.Common.IdentityServerResources;
using static IdentityServer4.Models.IdentityResources;

namespace UiPath.IdentityServer.Web.Temp
{
    /// <summary>
    /// Static holder with no fields; every value lives in the literals of its two factory methods.
    /// Renaming a ClientId, redirect URI or scope here changes what incoming authorize and token
    /// requests must send, since IdentityServer4 looks clients up by these exact strings.
    /// </summary>
    public static class IdentityServerTempConfiguration
    {
        /// <summary>
        /// Returns a freshly allocated array with one Client object per registered application.
        /// Each secret is kept only as the SHA-256 hash from IdentityServer4's Sha256 string
        /// extension. The token endpoint hashes whatever secret a caller presents before comparing,
        /// so the Client object holds only hashes. When a client lists two secrets, as the Robot
        /// S2S one does, either is accepted. Clients with RequireClientSecret false (Robot,
        /// Insights, Portal and PortalExperimental OpenId, InsightsImplicit) need not send any
        /// secret. The Mobile client has no secrets at all.
        /// </summary>
        public static IEnumerable<Client> GetIdentityServerClients()
        {
            // Lifetimes below are in seconds. mvctestapp's 315000000 is about 3646 days, near ten
            // years, and consoleclientcredential's 157000000 is about 1817 days, near five. The
            // 36000 used by the Portal and InsightsImplicit clients is ten hours.
            // TimeSpan.FromDays(100).TotalSeconds gives 8640000, which fits an int.
            // PortalExperimental's code lives 100 seconds, and its refresh tokens at most 12000
            // seconds, 200 minutes. For the Robot and Insights OpenId clients, sliding expiry with
            // absolute lifetime 0 sets no fixed end. Each one-time refresh token is replaced on
            // use, so the token chain stays alive while it is used at least once every 100 days.
            return new Client[]
            {            
                 new Client
                {
                    // First client, a web app on localhost port 6234 using the hybrid flow. It
                    // receives an identity token from the authorize endpoint, then redeems a code
                    // with its secret at the token endpoint. The front-channel logout URI lets the
                    // server sign the app out when the user's session ends elsewhere.
                    // AllowOfflineAccess lets it ask for refresh tokens. Property values are
                    // strings, so true.ToString() stores "True", and anything reading the
                    // SupportsWindowsGroups key must parse that text. The mvctestapp client sets
                    // the same key the same way. The CORS origin allows browser calls from that
                    // port.
                    ClientId = "orchestrator",
                    ClientName = "UiPath Orchestrator",
                    ClientSecrets = { new Secret("<orchestrator-client-secret>".Sha256()) },
                    AllowedGrantTypes = GrantTypes.Hybrid,
                    RedirectUris = { "http://localhost:6234/Account/IdentityServerLogin" },
                    FrontChannelLogoutUri = "http://localhost:6234/Account/Logout/",
                    PostLogoutRedirectUris = { "http://localhost:6234/" },                
                    AlwaysIncludeUserClaimsInIdToken = true,
                    RequireConsent = false,
                    AllowedCorsOrigins = { "http://localhost:6234" },
                    Properties = new Dictionary<string, string>
                    {
                        { "SupportsWindowsGroups", true.ToString() }
                    },
                    AllowOfflineAccess = true,
                     AllowedScopes = new List<string>
                    {
                        IdentityServerConstants.StandardScopes.OpenId,
                        IdentityServerConstants.StandardScopes.Profile,
                        IdentityServerConstants.StandardScopes.Email,
                        "tenant"
                    }
                },
                 new Client
                {
                    ClientId = "mvctestapp",
                    ClientName = "MVC Client",
                    ClientSecrets = { new Secret("<mvctestapp-client-secret>".Sha256()) },
                    AccessTokenLifetime = 315000000,
                    AllowedGrantTypes = GrantTypes.Hybrid,
                    Properties = new Dictionary<string, string>
                    {
                        { "SupportsWindowsGroups", true.ToString() }
                    },
                    RedirectUris =
                    {
                        "http://localhost:5004/signin-oidc",
                        "https://localhost:44352/signin-oidc"

                    },
                    PostLogoutRedirectUris = { "http://localhost:5004/signout-callback-oidc" },
                    AlwaysIncludeUserClaimsInIdToken = true,
                    RequireConsent = false,
                    AllowedScopes =
                    {
                        IdentityServerConstants.StandardScopes.OpenId,
                        IdentityServerConstants.StandardScopes.Profile,
                        IdentityServerConstants.StandardScopes.Email,
                        "IdentityServerApi",
                        "TenantAuthorizationFullAccess",
                        "OrchestratorApiUserAccess"
                    }
                },
                 //client for orchestrator app
                 new Client
                {
                    ClientId = "orchestratorapiaccess",
                    ClientName = "UiPath Orchestrator",
                    ClientSecrets = { new Secret("<orchestratorapiaccess-client-secret>".Sha256()) },
                    AllowedGrantTypes = GrantTypes.ClientCredentials,
                    AlwaysIncludeUserClaimsInIdToken = true,
                    RequireConsent = false,
                    AllowedScopes =
                    {
                        "IdentityServerApi",
                        "TenantAuthorizationFullAccess",
                        "SettingsProvider"
                    }
                },
                 new Client
                {
                    ClientId = "consoleclientcredential",
                    ClientName = "Test Client",
                    ClientSecrets = { new Secret("<consoleclientcredential-client-secret>".Sha256()) },
                    AllowedGrantTypes = GrantTypes.ClientCredentials,
                    AccessTokenLifetime = 157000000,
                    AlwaysIncludeUserClaimsInIdToken = true,
                    RequireConsent = false,
                    AllowedScopes =
                    {
                        "IdentityServerApi",
                        "TenantAuthorizationFullAccess",
                        "OrchestratorApiS2sAccess",
                        "Directory"
                    }
                },
                new Client
                {
                    ClientId = WellKnownClientIds.RobotS2S.ToString(),
                    ClientName = "Robot S2S Client",
                    ClientSecrets ={ new Secret("<robot-s2s-client-secret-1>".Sha256()),new Secret("<robot-s2s-client-secret-2>".Sha256()) },
                    AllowedGrantTypes = GrantTypes.ClientCredentials,
                    AlwaysIncludeUserClaimsInIdToken = true,
                    RequireConsent = false,
                    AllowedScopes = new List<string> { "Robot", "Orchestrator", "AiFabric" }
                },
                 //client for resource owner based login
                new Client
                {
                    ClientId = "consoleresourceownerpassword",
                    ClientName = "Resource Owner Password Client",
                    ClientSecrets = { new Secret("<consoleresourceownerpassword-client-secret>".Sha256()) },
                    AllowedGrantTypes = GrantTypes.ResourceOwnerPassword,
                    AlwaysIncludeUserClaimsInIdToken = true,
                    RequireConsent = false,
                    AllowedScopes =
                    {
                        "IdentityServerApi",
                        "TenantAuthorizationFullAccess"
                    }
                },
                 new Client
                {
                    ClientId = "extensiongrant1",
                    ClientSecrets = new List<Secret>
                    {
                        new Secret("<extensiongrant1-client-secret>".Sha256())
                    },
                    AllowedGrantTypes = new List<string>
                    {
                        "accessTokenDelegation"
                    },
                    Properties = new Dictionary<string, string>
                    {
                        {"DelegationClientId","mvctestapp"}
                    },
                    AllowedScopes =
                    {
                        "extensionReduceScope"
                    }
                },
                 new Client
                {
                    ClientId = WellKnownClientIds.RobotOpenId.ToString(),
                    ClientName = "UiPath Robot (interactive)",
                    AllowedGrantTypes = GrantTypes.Code,
                    RefreshTokenUsage = TokenUsage.OneTimeOnly,
                    RefreshTokenExpiration = TokenExpiration.Sliding,
                    SlidingRefreshTokenLifetime = (int)TimeSpan.FromDays(100).TotalSeconds,
                    AbsoluteRefreshTokenLifetime = 0,
                    UpdateAccessTokenClaimsOnRefresh = true,
                    RedirectUris = { "https://robot-code-auth/"},
                    AlwaysIncludeUserClaimsInIdToken = true,
                    RequireConsent = false,
                    RequireClientSecret = false,
                    RequirePkce = true,
                    AllowOfflineAccess = true,
                    AllowedScopes =
                    {
                        IdentityServerConstants.StandardScopes.OpenId,
                        IdentityServerConstants.StandardScopes.Profile,
                        IdentityServerConstants.StandardScopes.Email,
                        "OrchestratorApiUserAccess",
                        "AiFabric"
                    }
                },

                 new Client
                {
                    ClientId = WellKnownClientIds.MobileOpenId.ToString(),
                    ClientName = "Orchestrator.Mobile.OpenId",
                    RequireClientSecret = false,
                    RequireConsent = false,
                    AlwaysIncludeUserClaimsInIdToken = true,
                    PostLogoutRedirectUris = { "com.uipath.orchestrator.mobile:/oauthredirect", "com.uipath.orchestrator.mobile://oauthredirect"},
                    RedirectUris = { "com.uipath.orchestrator.mobile:/oauthredirect", 
                        "com.uipath.orchestrator.mobile://oauthredirect",
                        "com.uipath.orchestrator.mobile://oauthredirect?client_triggered_redirect=true" }, 
                    AllowedGrantTypes = GrantTypes.Code,                                    
                    RequirePkce = true,
                    AllowOfflineAccess=true,
                    AllowedScopes =
                    {
                        IdentityServerConstants.StandardScopes.OpenId,
                        IdentityServerConstants.StandardScopes.Profile,
                        IdentityServerConstants.StandardScopes.Email,
                        IdentityServerConstants.StandardScopes.OfflineAccess,
                        "OrchestratorApiUserAccess",
                        "tenant"
                    }
                },
				new Client
                {
                    ClientId = WellKnownClientIds.OMS.ToString(),
                    ClientSecrets = new List<Secret> { new Secret(WellKnownClientIds.OMS.ToString().Sha256()) },
                    ClientName = "OMS",
                    AllowedGrantTypes = GrantTypes.ClientCredentials,
                    RequireConsent = false,
                    AllowedScopes = new List<string>
                    {
                        "IdentityServerApi",
                        "TenantAuthorizationFullAccess",
                        "PartitionManagement",
                        "ManageLicense",
						"OMS",
                        "Location",
                        "Insights",
                        "FirstPartyServiceTest"
                    }
                },
               new Client
                {
                    ClientId = WellKnownClientIds.Facade.ToString(),
                    ClientSecrets = new List<Secret> { new Secret(WellKnownClientIds.Facade.ToString().Sha256()) },
                    ClientName = "Facade",
                    AllowedGrantTypes = GrantTypes.ClientCredentials,
                    RequireConsent = false,
                    AllowedScopes = new List<string>
                    {
                        "IdentityServerApi",
                        "TenantAuthorizationFullAccess",
                        "PartitionManagement",
                        "ManageLicense",
						"OMS"
                    }
                },
                new Client
                {
                    ClientId = WellKnownClientIds.Portal.ToString(),
                    ClientSecrets = new List<Secret> { new Secret(WellKnownClientIds.Portal.ToString().Sha256()) },
                    ClientName = "Portal",
                    AllowedGrantTypes = GrantTypes.ClientCredentials,
                    RequireConsent = false,
                    AllowedScopes = new List<string>
                    {
                        "IdentityServerApi",
                        "ManageLicense",
                        "OMS"
                    }
                },
                 new Client
                {
                    ClientId = WellKnownClientIds.PortalOpenId.ToString(),
                    ClientSecrets = new List<Secret> { new Secret(WellKnownClientIds.PortalOpenId.ToString().Sha256()) },
                    ClientName = "Portal.OpenId",
                    AllowedGrantTypes = GrantTypes.Implicit,
                    AlwaysIncludeUserClaimsInIdToken = true,
                    RequireConsent = false,
                    RequireClientSecret = false,
                    AllowAccessTokensViaBrowser = true,
                    RedirectUris = { "http://localhost:3000/loginsuccess", "http://localhost:8080/loginsuccess","http://localhost:3000/portal_/loginsuccess" , "http://localhost:3000/*/portal_/loginsuccess" , "http://localhost:8080/portal_/loginsuccess", "http://localhost:8080/*/portal_/loginsuccess"},
                    PostLogoutRedirectUris = { @"http://localhost:3000/portal_/cloudrpa\?error_code=*" },
                    IdentityTokenLifetime = 36000,
                    AccessTokenLifetime = 36000,
                    AllowedScopes =
                    {
                        IdentityServerConstants.StandardScopes.OpenId,
                        IdentityServerConstants.StandardScopes.Profile,
                        IdentityServerConstants.StandardScopes.Email,
                        "tenant",
                        "IdentityServerApi",
                        "OMS",
                        "OrchestratorApiUserAccess",
                        "JamJamApi"
                    }
                },

                  new Client
                {
                    ClientId = WellKnownClientIds.PortalExperimentalOpenId.ToString(),
                    ClientSecrets = new List<Secret> { new Secret(WellKnownClientIds.PortalExperimentalOpenId.ToString().Sha256()) },
                    ClientName = "PortalExperimental.OpenId",
                    AllowedGrantTypes = { "authorization_code" },
                    AlwaysIncludeUserClaimsInIdToken = true,
                    RequireConsent = false,
                    AllowOfflineAccess = true,
                    RequirePkce = true,
                    AlwaysSendClientClaims = true,
                    IdentityTokenLifetime = 36000,
                    AccessTokenLifetime = 36000,
                    AuthorizationCodeLifetime = 100,
                    AbsoluteRefreshTokenLifetime = 12000,
                    SlidingRefreshTokenLifetime = 1200,
                    RequireClientSecret = false,
                    AllowAccessTokensViaBrowser = true,
                    RedirectUris = { "http://localhost:3000/portal_/loginsuccess" , "http://localhost:3000/*/portal_/loginsuccess" , "http://localhost:8080/portal_/loginsuccess", "http://localhost:8080/*/portal_/loginsuccess" },
                    PostLogoutRedirectUris = { @"http://localhost:3000/portal_/cloudrpa\?error_code=*" },
                    AllowedScopes = { "openid", "profile", "email", "tenant", "IdentityServerApi", "OMS", "OrchestratorApiUserAccess", "JamJamApi" },
                },

                    new Client
                {
                    ClientId = WellKnownClientIds.LicenseAccountant.ToString(),
                    ClientSecrets = new List<Secret> { new Secret(WellKnownClientIds.LicenseAccountant.ToString().Sha256()) },
                    ClientName = "LicenseAccountant",
                    AllowedGrantTypes = GrantTypes.ClientCredentials,
                    RequireConsent = false,
                    AccessTokenLifetime = 24 * 60 * 60,  // 1 day
                    AllowedScopes = new List<string>
                    {
                        "IdentityServerApi",
						"ManageLicense",
                        "OMS"
                    }
                },
                     new Client
                {
                    ClientId = WellKnownClientIds.LicenseResourceManager.ToString(),
                    ClientSecrets = new List<Secret> { new Secret(WellKnownClientIds.LicenseResourceManager.ToString().Sha256()) },
                    ClientName = "LicenseResourceManager",
                    AllowedGrantTypes = GrantTypes.ClientCredentials,
                    RequireConsent = false,
                    AllowedScopes = new List<string>
                    {
                        "IdentityServerApi",
                        "OMS"
                    }
                },
                     new Client
                {
                    ClientId = WellKnownClientIds.LicenseResourceManagerTestAPI.ToString(),
                    ClientSecrets = new List<Secret> { new Secret(WellKnownClientIds.LicenseResourceManagerTestAPI.ToString().Sha256()) },
                    ClientName = "LicenseResourceManagerTestAPI",
                    AllowedGrantTypes = GrantTypes.ClientCredentials,
                    RequireConsent = false,
                    AllowedScopes = new List<string>
                    {
                        "ManageLicense"
                    }
                },

                     new Client
                {
                    ClientId = WellKnownClientIds.TenantManagementService.ToString(),
                    ClientSecrets = new List<Secret> { new Secret(WellKnownClientIds.TenantManagementService.ToString().Sha256()) },
                    ClientName = "TenantManagementService",
                    AllowedGrantTypes = GrantTypes.ClientCredentials,
                    RequireConsent = false,
                    AccessTokenLifetime = 24 * 60 * 60,  // 1 day
                    AllowedScopes = new List<string>
                    {
                        "ManageLicense"
                    }
                },

                 new Client
                {
                    ClientId = WellKnownClientIds.Gateway.ToString(),
                    ClientSecrets = new List<Secret> { new Secret(WellKnownClientIds.Gateway.ToString().Sha256()) },
                    ClientName = "Gateway",
                    AllowedGrantTypes = GrantTypes.ClientCredentials,
                    RequireConsent = false,
                    AllowedScopes = new List<string>
                    {
                        "Location"
                    }
                },
                 new Client
                {
                    ClientId = WellKnownClientIds.Insights.ToString(),
                    ClientName = "Insights",
                    ClientSecrets ={ new Secret(WellKnownClientIds.Insights.ToString().Sha256()) },
                    AllowedGrantTypes = GrantTypes.ClientCredentials,
                    AlwaysIncludeUserClaimsInIdToken = true,
                    RequireConsent = false,
                    AllowedScopes =
                    {
                        "IdentityServerApi"
                    }
                },
      
                 new Client
                {
                    ClientId = WellKnownClientIds.InsightsOpenId.ToString(),
                    ClientName = "Insights.OpenId",
                    AllowedGrantTypes = GrantTypes.Code,
                    RefreshTokenUsage = TokenUsage.OneTimeOnly,
                    RefreshTokenExpiration = TokenExpiration.Sliding,
                    SlidingRefreshTokenLifetime = (int)TimeSpan.FromDays(100).TotalSeconds,
                    AbsoluteRefreshTokenLifetime = 0,
                    UpdateAccessTokenClaimsOnRefresh = true,
                    RedirectUris = { "https://localhost:3333/oidc-signin"},
                    PostLogoutRedirectUris = { "http://localhost:5000/"},
                    AlwaysIncludeUserClaimsInIdToken = true,
                    RequireConsent = false,
                    RequireClientSecret = false,
                    RequirePkce = true,
                    AllowOfflineAccess = true,
                    AllowedScopes =
                    {
                        IdentityServerConstants.StandardScopes.OpenId,
                        IdentityServerConstants.StandardScopes.Profile,
                        IdentityServerConstants.StandardScopes.Email
                    }
                },
                  new Client
                {
                    ClientId = WellKnownClientIds.HypervisorS2S.ToString(),
                    ClientName = "Hypervisor.S2S",
                    ClientSecrets ={ new Secret(WellKnownClientIds.HypervisorS2S.ToString().Sha256()) },
                    AllowedGrantTypes = GrantTypes.ClientCredentials,
                    RequireConsent = false,
                    AllowedScopes = new List<string> { "IdentityServerApi", "Hypervisor" }
                },

                new Client
                {
                    ClientId = WellKnownClientIds.InsightsImplicitOpenId.ToString(),
                    ClientSecrets = new List<Secret> { new Secret(WellKnownClientIds.InsightsImplicitOpenId.ToString().Sha256()) },
                    ClientName = "InsightsImplicit.OpenId",
                    AllowedGrantTypes = GrantTypes.Implicit,
                    AlwaysIncludeUserClaimsInIdToken = true,
                    RequireConsent = false,
                    RequireClientSecret = false,
                    AllowAccessTokensViaBrowser = true,
                    RedirectUris = { "http://localhost:44334/loginsuccess", "http://localhost:3000/loginsuccess" },
                    PostLogoutRedirectUris = { @"http://localhost:3000\?error_code=*", @"http://localhost:44334\?error_code=*" },
                    IdentityTokenLifetime = 36000,
                    AccessTokenLifetime = 36000,
                    AllowedScopes =
                    {
                        IdentityServerConstants.StandardScopes.OpenId,
                        IdentityServerConstants.StandardScopes.Profile,
                        IdentityServerConstants.StandardScopes.Email,
                        "tenant",
                        "IdentityServerApi",
                        "OMS",
                        "OrchestratorApiUserAccess",
                        "JamJamApi"
                    }
                },

                new Client
                {
                    ClientId = WellKnownClientIds.Audit.ToString(),
                    ClientSecrets = new List<Secret> { new Secret(WellKnownClientIds.Audit.ToString().Sha256()) },
                    ClientName = "Audit",
                    AllowedGrantTypes = GrantTypes.ClientCredentials,
                    RequireConsent = false,
                    AllowedScopes = new List<string>
                    {
                    }
                },
            };
        }

        /// <summary>
        /// Returns the API resources this configuration adds: a single resource whose name and
        /// display name are both extensionReduceScope. It is the only scope granted to the
        /// extensiongrant1 client. That client uses the custom accessTokenDelegation grant and
        /// carries a DelegationClientId property naming mvctestapp. Renaming the resource here
        /// means renaming that scope there too, or the client asks for a name this method no longer
        /// supplies.
        /// </summary>
        public static IEnumerable<ApiResource> GetTempApiResources()
        {
            // new [] infers ApiResource[] from its one element. A new array and resource are built
            // on every call, so a caller may change the result without affecting later calls.
            return new []
            {
            // scope used for testing token manipulation
            new ApiResource("extensionReduceScope", "extensionReduceScope")
            };

        }

    }
}
