/*
 * Declares a fixed catalogue of Duende IdentityServer Client definitions, one per static readonly
 * field, each giving a client id, the grant types allowed and the scopes that client may request,
 * and for many of them token lifetimes and refresh-token rules. The Client objects are built once
 * by the type initializer, in textual order, the first time the class is touched, and are then
 * handed out by reference. AllClients collects them by reflection: it reads every public field
 * whose declared type is exactly Client, so a new public Client field is picked up with no other
 * change, while a field made private or typed differently drops out. Client ids come from
 * WellKnownClientIds, most scope names from Scopes or IdentityServerConstants, and a few scope
 * names are written as string literals that the compiler cannot check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Duende.IdentityServer;
using Duende.IdentityServer.Models;
using UiPath.IdentityServer.Common;
using UiPath.IdentityServer.Common.Scopes;

namespace DataMigrator.Cli.SeedingData
{
    /// <summary>
    /// Every member is a static readonly Client or the AllClients property, so nothing here needs
    /// an instance; reading any field or AllClients first runs the type initializer, which builds
    /// all the clients at once.
    /// </summary>
    public static class FirstPartyClients
    {
        /// <summary>
        /// Client-credentials client with two scopes: the IdentityServer local API scope and the
        /// literal IdentityServerClientManagement scope name. Because the name is a literal, a
        /// spelling change in the matching API scope definition is not caught by the compiler. No
        /// secret is listed in this definition, and RequireClientSecret keeps its library default.
        /// </summary>
        public static readonly Client MasterClient = new()
        {
            ClientId = WellKnownClientIds.Master.ToString(),
            ClientName = "IdentityMasterClient",
            AllowedGrantTypes = GrantTypes.ClientCredentials,
            RequireConsent = false,
            AllowedScopes = new List<string>
            {
                IdentityServerConstants.LocalApi.ScopeName,
                "IdentityServerClientManagement"
            }

        };

        #region NotificationServiceAppsS2S

        /// <summary>
        /// Machine-to-machine client that carries the fixed client claim publisher=Apps. With the
        /// library's default ClientClaimsPrefix, that claim appears in the access token as
        /// client_publisher. JamJamS2SClient further down carries the same publisher value, so this
        /// claim alone does not tell the two callers apart.
        /// </summary>
        public static readonly Client NotificationServiceAppsS2SClient = new()
        {
            ClientId = WellKnownClientIds.NotificationServiceAppsS2S.ToString(),
            ClientName = "NotificationServiceApps.S2S",
            AllowedGrantTypes = GrantTypes.ClientCredentials,
            RequireConsent = false,
            Claims = new List<ClientClaim>
            {
                new ClientClaim("publisher", "Apps")
            },
            AllowedScopes = new List<string>
            {
                IdentityServerConstants.LocalApi.ScopeName,
                "NotificationService"
            }
        };
        #endregion

        #region OrchestratorS2S

        /// <summary>
        /// Service-to-service client with a long list of scopes, grouped by the comments inside the
        /// list. The SCP entries are literal strings rather than Scopes constants, so a misspelling
        /// there only shows up at token time. The order of the list has no effect: the collection
        /// is a set of permissions that a token request is checked against.
        /// </summary>
        public static readonly Client OrchestratorS2SClient = new()
        {
            ClientId = WellKnownClientIds.OrchestratorS2S.ToString(),
            ClientName = "Orchestrator.S2S",
            AllowedGrantTypes = GrantTypes.ClientCredentials,
            RequireConsent = false,
            AllowedScopes = new List<string>
            {
                IdentityServerConstants.LocalApi.ScopeName,
                Scopes.TenantAuthorizationFullAccess,
                Scopes.PartitionManagement,
                Scopes.SettingsProvider,
                Scopes.Oms,
                Scopes.ManageLicense,
                Scopes.Hypervisor,
                Scopes.Directory,
                Scopes.Governance,
                Scopes.Pipelines,
                Scopes.ClientTemplateManagement,
                Scopes.Location,
                Scopes.MessageTemplateManagement,
                Scopes.ResourceCatalogService,
                Scopes.AssumeUserIdentityScopeName,
                Scopes.AccessPolicyApim,
                Scopes.AutomationSolutions,
                Scopes.KmsRead,

                // Insights Scopes
                Scopes.InsightsRealTimeData,

                // SCP Scopes
                "SCP.Jobs",
                "SCP.Machines",
                "SCP.Runtimes",
                "SCP.Vpn",

                // Action Center Scopes
                Scopes.MBActionCenterPublisher,

                // RCS Scopes
                Scopes.MBPublisherRCS,

                // MessageBus Scopes,
                Scopes.MBPublisherAuth,
                Scopes.MbPublisherAutomationSolutions,

                // MoveService Scopes,
                Scopes.MoveService
            }
        };
        #endregion

        /// <summary>
        /// Public browser client: no secret, PKCE required, authorization code flow with refresh
        /// tokens. Refresh tokens are single-use and sliding, so each refresh issues a new token
        /// valid for SlidingRefreshTokenLifetime, which is 10 h or 36000 s.
        /// AbsoluteRefreshTokenLifetime 0 removes the overall cap, so a session refreshed at least
        /// every 10 hours never ends by age. The other lifetimes work out to 300 s for id tokens,
        /// 3600 s for access tokens and 180 s for authorization codes. This client's id is also one
        /// of the ids named in ResourceCatalogOrchestratorDelegationClient's delegation property.
        /// </summary>
        public static readonly Client OrchestratorPKCEOpenId = new()
        {
            ClientId = WellKnownClientIds.OrchestratorPKCEOpenId.ToString(),
            ClientName = "Orchestrator.PKCEOpenId",
            AllowedGrantTypes = { GrantType.AuthorizationCode },
            RequirePkce = true,
            AllowAccessTokensViaBrowser = true,
            RefreshTokenUsage = TokenUsage.OneTimeOnly,
            RefreshTokenExpiration = TokenExpiration.Sliding,
            SlidingRefreshTokenLifetime = (int)TimeSpan.FromHours(10).TotalSeconds,
            AbsoluteRefreshTokenLifetime = 0,
            AllowOfflineAccess = true,
            RequireClientSecret = false,
            IdentityTokenLifetime = (int)TimeSpan.FromMinutes(5).TotalSeconds,
            AccessTokenLifetime = (int)TimeSpan.FromHours(1).TotalSeconds,
            AuthorizationCodeLifetime = (int)TimeSpan.FromMinutes(3).TotalSeconds,
            AlwaysIncludeUserClaimsInIdToken = true,
            RequireConsent = false,
            AllowedScopes = new List<string>
            {
                IdentityServerConstants.StandardScopes.OpenId,
                IdentityServerConstants.StandardScopes.Profile,
                IdentityServerConstants.StandardScopes.Email,
                IdentityServerConstants.StandardScopes.OfflineAccess,
                Scopes.Tenant,
                Scopes.Oms,
                Scopes.LocalApi,
                Scopes.Directory,
                Scopes.OrchestratorApiUserAccess,
                Scopes.ConnectionService,
                Scopes.JamJamApi,
                // RCS Scopes
                Scopes.RCSFolderAuthorization,
                Scopes.SCPJobsRead
            }
        };

        /// <summary>
        /// Same code+PKCE setup and token lifetimes as OrchestratorPKCEOpenId (300 s id token, 3600
        /// s access token, 180 s code), but AllowOfflineAccess is not set and offline_access is not
        /// in its scopes, so no refresh tokens are issued. The user must sign in again once the
        /// one-hour access token lapses. Its scope list also lacks the JamJam, RCS and SCP entries
        /// of that client.
        /// </summary>
        public static readonly Client OrchestratorSwagger = new()
        {
            ClientId = WellKnownClientIds.OrchestratorSwagger.ToString(),
            ClientName = "Orchestrator.Swagger",
            AllowedGrantTypes = { GrantType.AuthorizationCode },
            RequirePkce = true,
            AllowAccessTokensViaBrowser = true,
            RequireClientSecret = false,
            IdentityTokenLifetime = (int)TimeSpan.FromMinutes(5).TotalSeconds,
            AccessTokenLifetime = (int)TimeSpan.FromHours(1).TotalSeconds,
            AuthorizationCodeLifetime = (int)TimeSpan.FromMinutes(3).TotalSeconds,
            AlwaysIncludeUserClaimsInIdToken = true,
            RequireConsent = false,
            AllowedScopes = new List<string>
            {
                IdentityServerConstants.StandardScopes.OpenId,
                IdentityServerConstants.StandardScopes.Profile,
                IdentityServerConstants.StandardScopes.Email,
                Scopes.Tenant,
                Scopes.Oms,
                Scopes.LocalApi,
                Scopes.Directory,
                Scopes.OrchestratorApiUserAccess,
                Scopes.ConnectionService
            }
        };

        /// <summary>
        /// Confidential client for the custom access-token-delegation grant, with access tokens
        /// lasting 3600 s. The Properties entry under Clients.DelegationClientId holds the five ids
        /// below joined by commas with no spaces; for ids A to E the stored value is "A,B,C,D,E". A
        /// comma inside an id would make the joined value ambiguous. The other delegation clients
        /// in this class each name a single id; this one names several. Its scopes stay narrow:
        /// openid, local API and Orchestrator user access.
        /// </summary>
        public static readonly Client ResourceCatalogOrchestratorDelegationClient = new()
        {
            ClientId = WellKnownClientIds.ResourceCatalogOrchestratorDelegation.ToString(),
            ClientName = "ResourceCatalogService.Delegation",
            AccessTokenLifetime = (int)TimeSpan.FromHours(1).TotalSeconds,
            AllowedGrantTypes = { GrantTypesExtensions.AccessTokenDelegation },
            AlwaysIncludeUserClaimsInIdToken = true,
            RequireConsent = false,
            RequireClientSecret = true,
            RequirePkce = false,
            Properties = new Dictionary<string, string>
            {
                { Clients.DelegationClientId, string.Join(",", new[] {
                    WellKnownClientIds.OrchestratorPKCEOpenId.ToString(),
                    WellKnownClientIds.JamJam.ToString(),
                    WellKnownClientIds.AutomationSolutions.ToString(),
                    WellKnownClientIds.ResourceCatalogServiceOpenId.ToString(),
                    WellKnownClientIds.PortalPKCEShortLived.ToString(),
                })}
            },
            AllowedScopes = new List<string>
            {
                IdentityServerConstants.StandardScopes.OpenId,
                Scopes.LocalApi,
                Scopes.OrchestratorApiUserAccess
            }
        };

        #region Oms
        /// <summary>
        /// Service-to-service client with a broad scope set covering tenant, partition, licence,
        /// directory, provisioning, commerce, authorization and notification APIs. Each scope added
        /// here lets this caller get tokens for that API with no user involved.
        /// </summary>
        public static readonly Client OMSClient = new()
        {
            ClientId = WellKnownClientIds.OMS.ToString(),
            ClientName = "OMS",
            AllowedGrantTypes = GrantTypes.ClientCredentials,
            RequireConsent = false,
            AllowedScopes = new List<string>
            {
                IdentityServerConstants.LocalApi.ScopeName,
                Scopes.Governance,
                Scopes.FeedsManagement,
                Scopes.SourceControl,
                Scopes.Pipelines,
                Scopes.TenantAuthorizationFullAccess,
                Scopes.PartitionManagement,
                Scopes.ManageLicense,
                Scopes.Oms,
                Scopes.UserOrgsMapping,
                Scopes.Location,
                Scopes.Insights,
                Scopes.InsightsApiS2sAccess,
                Scopes.ProcessMining,
                Scopes.FirstPartyServiceTest,
                Scopes.Directory,
                Scopes.OrchestratorApiS2sAccess,
                Scopes.ResourceCatalogService,
                Scopes.DUServiceProvisioning,
                Scopes.TestManagerProvisioning,
                Scopes.MoveService,
                Scopes.JamJamApi,
                Scopes.Ecommerce,
                Scopes.AccessPolicyManagementService,
                Scopes.AuthZEval,
                Scopes.ReinferTenant,
                Scopes.NotificationService,
                Scopes.SCPTenants,
                Scopes.SRSPartitionManagement
            }
        };

        /// <summary>
        /// Resource-owner-password client: the caller posts a user name and password directly to
        /// the token endpoint and receives a user token for local API, OMS and Audit.
        /// AllowOfflineAccess is not set, so it keeps the library default. RequirePkce = false has
        /// nothing to act on, because this grant has no authorization code.
        /// </summary>
        public static readonly Client OMSAuditEndtoEndTestsROPCClient = new()
        {
            ClientId = WellKnownClientIds.OMSAuditEndtoEndTestsROPCClient.ToString(),
            ClientName = "OMS and Audit Resource Owner Password Client EndToEndTests",
            AllowedGrantTypes = GrantTypes.ResourceOwnerPassword,
            AlwaysIncludeUserClaimsInIdToken = true,
            RequireConsent = false,
            RequirePkce = false,
            AllowedScopes = new List<string>()
            {
                Scopes.LocalApi,
                Scopes.Oms,
                Scopes.Audit
            }
        };

        /// <summary>
        /// Client-credentials client limited to local API and OMS. Unlike the password client
        /// above, its tokens carry no user. The trailing comma after the last scope is legal in a
        /// C# collection initializer.
        /// </summary>
        public static readonly Client OMSEndtoEndTestsS2SClient = new()
        {
            ClientId = WellKnownClientIds.OMSEndtoEndTestsS2S.ToString(),
            ClientName = "OMS S2S Client for EndToEndTests",
            AllowedGrantTypes = GrantTypes.ClientCredentials,
            RequireConsent = false,
            AllowedScopes = new List<string>
            {
                Scopes.LocalApi,
                Scopes.Oms,
            }
        };

        #endregion

        #region Portal

        /// <summary>
        /// Service-to-service Portal client with four scopes: local API, licence management, OMS
        /// and access-policy management. The user-facing Portal flows use separate clients below,
        /// each with its own id, so a scope added here does not reach browser sessions.
        /// </summary>
        public static readonly Client PortalClient = new()
        {
            ClientId = WellKnownClientIds.Portal.ToString(),
            ClientName = "Portal",
            AllowedGrantTypes = GrantTypes.ClientCredentials,
            RequireConsent = false,
            AllowedScopes = new List<string>
            {
                IdentityServerConstants.LocalApi.ScopeName,
                Scopes.ManageLicense,
                Scopes.Oms,
                Scopes.AccessPolicyManagementService
            }
        };

        /// <summary>
        /// Implicit-flow browser client: tokens come back in the browser redirect.
        /// AllowAccessTokensViaBrowser is true because without it the implicit flow could return
        /// only id tokens. Id and access tokens both last 36000 s (10 h). The implicit grant issues
        /// no refresh tokens, so a session lasts until the access token expires.
        /// PortalLocalOpenIdClient repeats the same settings and scope list under another id.
        /// </summary>
        public static readonly Client PortalOpenIdClient = new()
        {
            ClientId = WellKnownClientIds.PortalOpenId.ToString(),
            ClientName = "Portal.OpenId",
            AllowedGrantTypes = GrantTypes.Implicit,
            AlwaysIncludeUserClaimsInIdToken = true,
            RequireConsent = false,
            RequirePkce = false,
            RequireClientSecret = false,
            AllowAccessTokensViaBrowser = true,
            IdentityTokenLifetime = 36000,
            AccessTokenLifetime = 36000,
            AllowedScopes = new List<string>
            {
                IdentityServerConstants.StandardScopes.OpenId,
                IdentityServerConstants.StandardScopes.Profile,
                IdentityServerConstants.StandardScopes.Email,
                Scopes.Tenant,
                Scopes.LocalApi,
                Scopes.Oms,
                Scopes.OrchestratorApiUserAccess,
                Scopes.JamJamApi,
                Scopes.ReferenceToken,

                // RCS Scopes
                Scopes.RCSFolderAuthorization,
                Scopes.RCSTagsManagement
            }
        };

        /// <summary>
        /// Short-lived PKCE counterpart of the Portal browser client: id and access tokens last 300
        /// s and codes last 100 s. The session is kept alive by single-use sliding refresh tokens;
        /// offline access is allowed and offline_access is in the scope list.
        /// SlidingRefreshTokenLifetime is not set, so the library's default window applies. Its id
        /// is one of those named by ResourceCatalogOrchestratorDelegationClient.
        /// </summary>
        public static readonly Client PortalShortLivedClient = new()
        {
            ClientId = WellKnownClientIds.PortalPKCEShortLived.ToString(),
            ClientName = "PortalPKCE.ShortLived",
            AllowedGrantTypes = { GrantType.AuthorizationCode },
            AlwaysIncludeUserClaimsInIdToken = true,
            RequireConsent = false,
            AllowOfflineAccess = true,
            RequirePkce = true,

            IdentityTokenLifetime = 300,
            AccessTokenLifetime = 300,
            AuthorizationCodeLifetime = 100,

            RequireClientSecret = false,
            AllowAccessTokensViaBrowser = true,
            RefreshTokenUsage = TokenUsage.OneTimeOnly,
            RefreshTokenExpiration = TokenExpiration.Sliding,
            AllowedScopes = new List<string>
            {
                IdentityServerConstants.StandardScopes.OpenId,
                IdentityServerConstants.StandardScopes.Profile,
                IdentityServerConstants.StandardScopes.Email,
                IdentityServerConstants.StandardScopes.OfflineAccess,
                Scopes.Tenant,
                Scopes.LocalApi,
                Scopes.Oms,
                Scopes.StudioWebBackend,
                Scopes.StudioWebTypeCacheService,
                Scopes.OrchestratorApiUserAccess,
                Scopes.JamJamApi,
                Scopes.ReferenceToken,
                Scopes.Insights,
                Scopes.AuthZEval,

                // RCS Scopes
                Scopes.RCSFolderAuthorization,
                Scopes.RCSTagsManagement,

                // SRS Scopes
                Scopes.SRSRecommendationsService
            }
        };

        /// <summary>
        /// Same implicit grant, 36000 s token lifetimes and eleven scopes as PortalOpenIdClient,
        /// under a separate client id. Changing one of these two clients does not change the other.
        /// </summary>
        public static readonly Client PortalLocalOpenIdClient = new()
        {
            ClientId = WellKnownClientIds.PortalLocalOpenId.ToString(),
            ClientName = "Portal.Local.OpenId",
            AllowedGrantTypes = GrantTypes.Implicit,
            AlwaysIncludeUserClaimsInIdToken = true,
            RequireConsent = false,
            RequirePkce = false,
            RequireClientSecret = false,
            AllowAccessTokensViaBrowser = true,
            IdentityTokenLifetime = 36000,
            AccessTokenLifetime = 36000,
            AllowedScopes = new List<string>
            {
                IdentityServerConstants.StandardScopes.OpenId,
                IdentityServerConstants.StandardScopes.Profile,
                IdentityServerConstants.StandardScopes.Email,
                Scopes.Tenant,
                Scopes.LocalApi,
                Scopes.Oms,
                Scopes.OrchestratorApiUserAccess,
                Scopes.JamJamApi,
                Scopes.ReferenceToken,

                // RCS Scopes
                Scopes.RCSFolderAuthorization,
                Scopes.RCSTagsManagement
            }
        };

        /// <summary>
        /// Code+PKCE variant of the Portal client with 36000 s id and access tokens, 100 s codes
        /// and explicit refresh limits: 12000 s (200 min) absolute and 1200 s (20 min) sliding.
        /// RefreshTokenExpiration and RefreshTokenUsage are not set here, so their library defaults
        /// decide whether the 20-minute window is used. AlwaysSendClientClaims = true lets client
        /// claims go out on user flows as well as on client credentials.
        /// </summary>
        public static readonly Client PortalExperimentalOpenIdClient = new()
        {
            ClientId = WellKnownClientIds.PortalExperimentalOpenId.ToString(),
            ClientName = "PortalExperimental.OpenId",
            AllowedGrantTypes = { GrantType.AuthorizationCode },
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
            AllowedScopes = new List<string>
            {
                IdentityServerConstants.StandardScopes.OpenId,
                IdentityServerConstants.StandardScopes.Profile,
                IdentityServerConstants.StandardScopes.Email,
                Scopes.Tenant,
                IdentityServerConstants.StandardScopes.OfflineAccess,
                Scopes.LocalApi,
                Scopes.Oms,
                Scopes.OrchestratorApiUserAccess,
                Scopes.JamJamApi,
                Scopes.ReferenceToken,

                // RCS Scopes
                Scopes.RCSFolderAuthorization,
                Scopes.RCSTagsManagement
            }
        };

        /// <summary>
        /// Implicit Portal Shell client with 36000 s tokens. Compared with PortalOpenIdClient, its
        /// scope list drops the Orchestrator, JamJam and RCS scopes. PortalShellLocalOpenIdClient
        /// repeats it under another id.
        /// </summary>
        public static readonly Client PortalShellOpenIdClient = new()
        {
            ClientId = WellKnownClientIds.PortalShellOpenId.ToString(),
            ClientName = "PortalShell.OpenId",
            AllowedGrantTypes = GrantTypes.Implicit,
            AlwaysIncludeUserClaimsInIdToken = true,
            RequireConsent = false,
            RequirePkce = false,
            RequireClientSecret = false,
            AllowAccessTokensViaBrowser = true,
            IdentityTokenLifetime = 36000,
            AccessTokenLifetime = 36000,
            AllowedScopes = new List<string>
            {
                IdentityServerConstants.StandardScopes.OpenId,
                IdentityServerConstants.StandardScopes.Profile,
                IdentityServerConstants.StandardScopes.Email,
                Scopes.Tenant,
                Scopes.LocalApi,
                Scopes.Oms,
                Scopes.ReferenceToken
            }
        };

        /// <summary>
        /// PKCE code client with 300 s id and access tokens and single-use sliding refresh tokens.
        /// AuthorizationCodeLifetime is not set here, unlike PortalShortLivedClient's 100 s, so the
        /// library default applies. Its seven scopes also leave out ReferenceToken.
        /// </summary>
        public static readonly Client PortalShellShortLivedClient = new()
        {
            ClientId = WellKnownClientIds.PortalShellPKCEShortLived.ToString(),
            ClientName = "PortalShellPKCE.ShortLived",
            AllowedGrantTypes = { GrantType.AuthorizationCode },
            AlwaysIncludeUserClaimsInIdToken = true,
            RequireConsent = false,
            RequirePkce = true,
            AllowOfflineAccess = true,
            IdentityTokenLifetime = 300,
            AccessTokenLifetime = 300,
            RequireClientSecret = false,
            AllowAccessTokensViaBrowser = true,
            RefreshTokenUsage = TokenUsage.OneTimeOnly,
            RefreshTokenExpiration = TokenExpiration.Sliding,
            AllowedScopes = new List<string>
            {
                IdentityServerConstants.StandardScopes.OpenId,
                IdentityServerConstants.StandardScopes.Profile,
                IdentityServerConstants.StandardScopes.Email,
                Scopes.Tenant,
                IdentityServerConstants.StandardScopes.OfflineAccess,
                Scopes.LocalApi,
                Scopes.Oms
            }
        };

        /// <summary>
        /// Copy of PortalShellOpenIdClient's implicit settings, 36000 s lifetimes and seven scopes
        /// under the local client id. The two are separate objects, so an edit to one must be made
        /// to the other for them to stay alike.
        /// </summary>
        public static readonly Client PortalShellLocalOpenIdClient = new()
        {
            ClientId = WellKnownClientIds.PortalShellLocalOpenId.ToString(),
            ClientName = "PortalShell.Local.OpenId",
            AllowedGrantTypes = GrantTypes.Implicit,
            AlwaysIncludeUserClaimsInIdToken = true,
            RequireConsent = false,
            RequirePkce = false,
            RequireClientSecret = false,
            AllowAccessTokensViaBrowser = true,
            IdentityTokenLifetime = 36000,
            AccessTokenLifetime = 36000,
            AllowedScopes = new List<string>
            {
                IdentityServerConstants.StandardScopes.OpenId,
                IdentityServerConstants.StandardScopes.Profile,
                IdentityServerConstants.StandardScopes.Email,
                Scopes.Tenant,
                Scopes.LocalApi,
                Scopes.Oms,
                Scopes.ReferenceToken
            }
        };
        #endregion

        #region License

        /// <summary>
        /// Client-credentials client whose access tokens last a day:
        /// (int)TimeSpan.FromDays(1).TotalSeconds = 86400. The (int) cast truncates the double.
        /// Whole-day values fit easily, because int seconds overflow only beyond about 24,855 days.
        /// </summary>
        public static readonly Client LicenseAccountantClient = new()
        {
            ClientId = WellKnownClientIds.LicenseAccountant.ToString(),
            ClientName = "LicenseAccountant",
            AllowedGrantTypes = GrantTypes.ClientCredentials,
            RequireConsent = false,
            AccessTokenLifetime = (int)TimeSpan.FromDays(1).TotalSeconds,
            AllowedScopes = new List<string>
            {
                IdentityServerConstants.LocalApi.ScopeName,
                Scopes.LicenseRead,
                Scopes.LicenseWrite,
                Scopes.ManageLicense,
                Scopes.Oms,
                Scopes.Directory,
                Scopes.MoveService,
            }
        };

        /// <summary>
        /// Same licence, OMS, directory and move scopes as LicenseAccountantClient, plus a
        /// message-bus publisher scope. It sets no AccessTokenLifetime, so its tokens take the
        /// library default rather than 86400 s.
        /// </summary>
        public static readonly Client LicenseResourceManagerClient = new()
        {
            ClientId = WellKnownClientIds.LicenseResourceManager.ToString(),
            ClientName = "LicenseResourceManager",
            AllowedGrantTypes = GrantTypes.ClientCredentials,
            RequireConsent = false,
            AllowedScopes = new List<string>
            {
                IdentityServerConstants.LocalApi.ScopeName,
                Scopes.Oms,
                Scopes.Directory,
                Scopes.ManageLicense,
                Scopes.LicenseRead,
                Scopes.LicenseWrite,
                Scopes.MoveService,

                // MessageBus Scopes
                Scopes.LicenseResourceManagerPublisher
            }
        };

        /// <summary>
        /// One-day (86400 s) client-credentials client with licence, OMS, location, directory and
        /// move scopes. Ecommerce is not in this list; that scope sits on the paired S2S client
        /// below.
        /// </summary>
        public static readonly Client LicensingPurchaseServiceClient = new()
        {
            ClientId = WellKnownClientIds.LicensingPurchaseService.ToString(),
            ClientName = "LicensingPurchaseService",
            AllowedGrantTypes = GrantTypes.ClientCredentials,
            RequireConsent = false,
            AccessTokenLifetime = (int)TimeSpan.FromDays(1).TotalSeconds,
            AllowedScopes = new List<string>
            {
                IdentityServerConstants.LocalApi.ScopeName,
                Scopes.ManageLicense,
                Scopes.Oms,
                Scopes.Location,
                Scopes.Directory,
                Scopes.MoveService,
            }
        };

        /// <summary>
        /// Two scopes only, local API and Ecommerce, with 86400 s access tokens.
        /// </summary>
        public static readonly Client LicensingPurchaseServiceS2SClient = new()
        {
            ClientId = WellKnownClientIds.LicensingPurchaseServiceS2S.ToString(),
            ClientName = "LicensingPurchaseService.S2S",
            AllowedGrantTypes = GrantTypes.ClientCredentials,
            RequireConsent = false,
            AccessTokenLifetime = (int)TimeSpan.FromDays(1).TotalSeconds,
            AllowedScopes = new List<string>
            {
                IdentityServerConstants.LocalApi.ScopeName,
                Scopes.Ecommerce,
            }
        };

        /// <summary>
        /// Client-credentials client with the publisher=portal client claim and one-day (86400 s)
        /// tokens. Its scopes pair PartitionMove with the SCP, DU, message-bus and Orchestrator
        /// move scopes, so one token from this client is accepted by each of those APIs.
        /// </summary>
        public static readonly Client MoveServiceS2SClient = new()
        {
            ClientId = WellKnownClientIds.MoveServiceS2S.ToString(),
            ClientName = "MoveService.S2S",
            AllowedGrantTypes = GrantTypes.ClientCredentials,
            RequireConsent = false,
            AccessTokenLifetime = (int)TimeSpan.FromDays(1).TotalSeconds,
            Claims = new List<ClientClaim>
            {
                new ClientClaim("publisher", "portal")
            },
            AllowedScopes = new List<string>
            {
                IdentityServerConstants.LocalApi.ScopeName,
                Scopes.PartitionMove,
                Scopes.Oms,
                Scopes.Location,
                Scopes.NotificationService,
                Scopes.SCPTenantMove,
                Scopes.DUPMScope,
                Scopes.MBPartitionMove,
                Scopes.ORV2PartitionMove
            }
        };

        /// <summary>
        /// Client-credentials client with ManageLicense as its only scope. It is written as new
        /// Client { } rather than the target-typed new() { }; both build the same object.
        /// </summary>
        public static readonly Client LicenseResourceManagerTestAPIClient = new Client
        {
            ClientId = WellKnownClientIds.LicenseResourceManagerTestAPI.ToString(),
            ClientName = "LicenseResourceManagerTestAPI",
            AllowedGrantTypes = GrantTypes.ClientCredentials,
            RequireConsent = false,
            AllowedScopes = new List<string>
            {
                Scopes.ManageLicense,
            }
        };

        /// <summary>
        /// Client-credentials client for the Ecommerce and ManageLicense scopes. It lacks the local
        /// API scope that most service clients here include.
        /// </summary>
        public static readonly Client LicensingPurchaseServiceTestApi = new Client
        {
            ClientId = WellKnownClientIds.LicensingPurchaseServiceTestApi.ToString(),
            ClientName = "LicensingPurchaseServiceTestApi",
            AllowedGrantTypes = GrantTypes.ClientCredentials,
            RequireConsent = false,
            AllowedScopes = new List<string>
            {
                Scopes.Ecommerce,
                Scopes.ManageLicense
            }
        };
        #endregion

        #region DataService

        /// <summary>
        /// Client-credentials client combining tenant authorization, licence, OMS and directory
        /// scopes with two message-bus publisher scopes.
        /// </summary>
        public static readonly Client DataServiceS2SClient = new()
        {
            ClientId = WellKnownClientIds.DataServiceS2S.ToString(),
            ClientName = "DataService.S2S",
            AllowedGrantTypes = GrantTypes.ClientCredentials,
            RequireConsent = false,
            AllowedScopes = new List<string>
            {
                IdentityServerConstants.LocalApi.ScopeName,
                Scopes.TenantAuthorizationFullAccess,
                Scopes.ManageLicense,
                Scopes.Oms,
                Scopes.Directory,

                // MessageBus Scopes
                Scopes.MBPublisherAuth,
                Scopes.MBPublisherRCS
            }
        };

        /// <summary>
        /// Public code+PKCE client with one-hour id and access tokens (3600 s), 100 s codes and
        /// single-use sliding refresh tokens. SlidingRefreshTokenLifetime is 86400 s and
        /// AbsoluteRefreshTokenLifetime is 2592000 s (30 days). A session refreshed at least daily
        /// therefore stays alive, but sliding renewal never carries it past the 30-day absolute
        /// limit.
        /// </summary>
        public static readonly Client DataServiceOpenIdClient = new()
        {
            ClientId = WellKnownClientIds.DataServiceOpenId.ToString(),
            ClientName = "DataService.OpenId",
            AllowedGrantTypes = { GrantType.AuthorizationCode },
            AlwaysIncludeUserClaimsInIdToken = true,
            RequireConsent = false,
            AllowOfflineAccess = true,
            RequirePkce = true,
            AlwaysSendClientClaims = true,
            IdentityTokenLifetime = (int)TimeSpan.FromHours(1).TotalSeconds,
            AccessTokenLifetime = (int)TimeSpan.FromHours(1).TotalSeconds,
            AuthorizationCodeLifetime = 100,
            AbsoluteRefreshTokenLifetime = (int)TimeSpan.FromDays(30).TotalSeconds,
            RefreshTokenUsage = TokenUsage.OneTimeOnly,
            RefreshTokenExpiration = TokenExpiration.Sliding,
            SlidingRefreshTokenLifetime = (int)TimeSpan.FromHours(24).TotalSeconds,
            RequireClientSecret = false,
            AllowedScopes = new List<string>
            {
                IdentityServerConstants.StandardScopes.OpenId,
                IdentityServerConstants.StandardScopes.Profile,
                IdentityServerConstants.StandardScopes.Email,
                Scopes.LocalApi,
                Scopes.DataServiceApiUserAccess,
                Scopes.Oms,
                Scopes.Directory
            }
        };

        #endregion

        #region ConnectionService
        /// <summary>
        /// Client-credentials client with the publisher=Connections client claim. Besides its OMS,
        /// licence and directory scopes it holds Orchestrator jobs and queues, access-policy APIM
        /// and notification scopes.
        /// </summary>
        public static readonly Client ConnectionServiceS2SClient = new()
        {
            ClientId = WellKnownClientIds.ConnectionServiceS2S.ToString(),
            ClientName = "ConnectionService.S2S",
            AllowedGrantTypes = GrantTypes.ClientCredentials,
            RequireConsent = false,
            Claims = new List<ClientClaim>
            {
                new ClientClaim("publisher", "Connections")
            },
            AllowedScopes = new List<string>
            {
                IdentityServerConstants.LocalApi.ScopeName,
                Scopes.ManageLicense,
                Scopes.Oms,
                Scopes.Directory,
                Scopes.OrchestratorApiS2sAccess,
                Scopes.AccessPolicyApim,
                Scopes.ORJobs,
                Scopes.ORQueues,
                Scopes.NotificationService
            }
        };

        /// <summary>
        /// Public code+PKCE client with 10-hour tokens (36000 s) and reusable refresh tokens:
        /// TokenUsage.ReUse keeps the same refresh handle across refreshes. Expiration is sliding
        /// over 366 days (31622400 s) with an absolute limit of 0, meaning no cap. A token used at
        /// least once every 366 days therefore never expires by age. ConnectionServiceOpenIdBackend
        /// below has the same ClientName; clients are keyed by ClientId, so the shared display name
        /// does not clash.
        /// </summary>
        public static readonly Client ConnectionServiceOpenIdClient = new()
        {
            ClientId = WellKnownClientIds.ConnectionServiceOpenId.ToString(),
            ClientName = "ConnectionService.OpenId",
            AllowedGrantTypes = { GrantType.AuthorizationCode },
            AlwaysIncludeUserClaimsInIdToken = true,
            RequireConsent = false,
            AllowOfflineAccess = true,
            RequirePkce = true,
            AlwaysSendClientClaims = true,
            IdentityTokenLifetime = (int)TimeSpan.FromHours(10).TotalSeconds,
            AccessTokenLifetime = (int)TimeSpan.FromHours(10).TotalSeconds,
            AuthorizationCodeLifetime = 100,
            AbsoluteRefreshTokenLifetime = 0,
            SlidingRefreshTokenLifetime = (int)TimeSpan.FromDays(366).TotalSeconds,
            RefreshTokenExpiration = TokenExpiration.Sliding,
            RequireClientSecret = false,
            RefreshTokenUsage = TokenUsage.ReUse,
            AllowedScopes = new List<string>
            {
                IdentityServerConstants.StandardScopes.OpenId,
                IdentityServerConstants.StandardScopes.Profile,
                IdentityServerConstants.StandardScopes.Email,
                Scopes.LocalApi,
                Scopes.ConnectionServiceUser,
                Scopes.OrchestratorApiUserAccess,
                Scopes.Oms,
                Scopes.Directory
            }
        };

        /// <summary>
        /// Version of ConnectionService.OpenId that requires a client secret
        /// and uses authorization code flow instead of PKCE
        /// </summary>
        public static readonly Client ConnectionServiceOpenIdBackend = new()
        {
            ClientId = WellKnownClientIds.ConnectionServiceOpenIdBackend.ToString(),
            ClientName = "ConnectionService.OpenId",
            AllowedGrantTypes = { GrantType.AuthorizationCode },
            AlwaysIncludeUserClaimsInIdToken = true,
            RequireConsent = false,
            AllowOfflineAccess = true,
            AlwaysSendClientClaims = true,
            IdentityTokenLifetime = (int)TimeSpan.FromHours(10).TotalSeconds,
            AccessTokenLifetime = (int)TimeSpan.FromHours(10).TotalSeconds,
            AbsoluteRefreshTokenLifetime = 0,
            SlidingRefreshTokenLifetime = (int)TimeSpan.FromDays(366).TotalSeconds,
            RefreshTokenExpiration = TokenExpiration.Sliding,
            RequireClientSecret = true,
            RequirePkce =  false,
            RefreshTokenUsage = TokenUsage.ReUse,
            AllowedScopes = new List<string>
            {
                IdentityServerConstants.StandardScopes.OpenId,
                IdentityServerConstants.StandardScopes.Profile,
                IdentityServerConstants.StandardScopes.Email,
                Scopes.LocalApi,
                Scopes.ConnectionServiceUser,
                Scopes.OrchestratorApiUserAccess,
                Scopes.Oms,
                Scopes.Directory
            }
        };
        #endregion

        #region BusinessUserPortal
        /// <summary>
        /// Public code+PKCE client with 36000 s id and access tokens, 100 s codes, and refresh
        /// limits of 12000 s absolute (200 min) and 1200 s sliding (20 min). RefreshTokenExpiration
        /// is not set, so the library default decides whether the sliding value is used. Its id is
        /// the one named by BusinessUserPortalExtensionClient's delegation property.
        /// </summary>
        public static readonly Client BusinessUserPortalTaskClient = new()
        {
            ClientId = WellKnownClientIds.BusinessUserPortalTask.ToString(),
            ClientName = "BusinessUserPortal.Task",
            AllowedGrantTypes = { GrantType.AuthorizationCode },
            AlwaysIncludeUserClaimsInIdToken = true,
            RequireConsent = false,
            AllowOfflineAccess = true,
            RequirePkce = true,
            AlwaysSendClientClaims = true,
            IdentityTokenLifetime = (int)TimeSpan.FromHours(10).TotalSeconds,
            AccessTokenLifetime = (int)TimeSpan.FromHours(10).TotalSeconds,
            AuthorizationCodeLifetime = 100,
            AbsoluteRefreshTokenLifetime = (int)TimeSpan.FromMinutes(200).TotalSeconds,
            SlidingRefreshTokenLifetime = (int)TimeSpan.FromMinutes(20).TotalSeconds,
            RequireClientSecret = false,
            AllowedScopes = new List<string>
            {
                IdentityServerConstants.StandardScopes.OpenId,
                IdentityServerConstants.StandardScopes.Profile,
                IdentityServerConstants.StandardScopes.Email,
                Scopes.LocalApi,
                Scopes.BusinessUserPortalProxyApi,
                Scopes.Oms,
                Scopes.OrchestratorApiUserAccess
            }
        };

        /// <summary>
        /// Same settings and scopes as BusinessUserPortalTaskClient, under another id. Its id is
        /// the one named by BusinessUserPortalProcessesExtensionClient's delegation property.
        /// </summary>
        public static readonly Client BusinessUserPortalProcessClient = new()
        {
            ClientId = WellKnownClientIds.BusinessUserPortalProcess.ToString(),
            ClientName = "BusinessUserPortal.Process",
            AllowedGrantTypes = { GrantType.AuthorizationCode },
            AlwaysIncludeUserClaimsInIdToken = true,
            RequireConsent = false,
            AllowOfflineAccess = true,
            RequirePkce = true,
            AlwaysSendClientClaims = true,
            IdentityTokenLifetime = (int)TimeSpan.FromHours(10).TotalSeconds,
            AccessTokenLifetime = (int)TimeSpan.FromHours(10).TotalSeconds,
            AuthorizationCodeLifetime = 100,
            AbsoluteRefreshTokenLifetime = (int)TimeSpan.FromMinutes(200).TotalSeconds,
            SlidingRefreshTokenLifetime = (int)TimeSpan.FromMinutes(20).TotalSeconds,
            RequireClientSecret = false,
            AllowedScopes = new List<string>
            {
                IdentityServerConstants.StandardScopes.OpenId,
                IdentityServerConstants.StandardScopes.Profile,
                IdentityServerConstants.StandardScopes.Email,
                Scopes.LocalApi,
                Scopes.BusinessUserPortalProxyApi,
                Scopes.Oms,
                Scopes.OrchestratorApiUserAccess
            }
        };

        /// <summary>
        /// Public delegation-grant client (no secret) whose Properties entry names a single client
        /// id, BusinessUserPortalTask, rather than a comma list. Access tokens last 36000 s and id
        /// tokens 300 s. Its scopes leave out openid, profile and email and keep only API scopes.
        /// </summary>
        public static readonly Client BusinessUserPortalExtensionClient = new()
        {
            ClientId = WellKnownClientIds.BusinessUserPortalExtension.ToString(),
            ClientName = "BusinessUserPortal.Extension",
            AllowedGrantTypes = { GrantTypesExtensions.AccessTokenDelegation },
            AlwaysIncludeUserClaimsInIdToken = true,
            RequireConsent = false,
            AllowOfflineAccess = true,
            RequirePkce = false,
            AlwaysSendClientClaims = true,
            IdentityTokenLifetime = (int)TimeSpan.FromMinutes(5).TotalSeconds,
            AccessTokenLifetime = (int)TimeSpan.FromHours(10).TotalSeconds,
            AuthorizationCodeLifetime = 100,
            AbsoluteRefreshTokenLifetime = (int)TimeSpan.FromMinutes(200).TotalSeconds,
            SlidingRefreshTokenLifetime = (int)TimeSpan.FromMinutes(20).TotalSeconds,
            RequireClientSecret = false,
            Properties = new Dictionary<string, string>
            {
                { Clients.DelegationClientId, WellKnownClientIds.BusinessUserPortalTask.ToString() }
            },
            AllowedScopes = new List<string>
            {
                Scopes.BusinessUserPortalProxyApi,
                Scopes.Oms,
                Scopes.OrchestratorApiUserAccess,
                Scopes.LocalApi
            }
        };

        /// <summary>
        /// Delegation client tied to the StudioWeb id. It issues 7200 s (2 h) access tokens, with
        /// single-use sliding refresh tokens over a 100-day window (8640000 s).
        /// UpdateAccessTokenClaimsOnRefresh = true rebuilds the user claims at each refresh instead
        /// of carrying them over from the previous token, so claim changes appear after the next
        /// refresh.
        /// </summary>
        public static readonly Client StudioWebRobotDelegationIdClient = new()
        {
            ClientId = WellKnownClientIds.StudioWebDelegationRobot.ToString(),
            ClientName = "StudioWeb.DelegationRobot",
            AccessTokenLifetime = (int)TimeSpan.FromHours(2).TotalSeconds,
            AllowedGrantTypes = { GrantTypesExtensions.AccessTokenDelegation },
            RefreshTokenUsage = TokenUsage.OneTimeOnly,
            RefreshTokenExpiration = TokenExpiration.Sliding,
            SlidingRefreshTokenLifetime = (int)TimeSpan.FromDays(100).TotalSeconds,
            UpdateAccessTokenClaimsOnRefresh = true,
            AlwaysIncludeUserClaimsInIdToken = true,
            RequireConsent = false,
            RequireClientSecret = false,
            RequirePkce = false,
            AllowOfflineAccess = true,
            Properties = new Dictionary<string, string>
            {
                { Clients.DelegationClientId, WellKnownClientIds.StudioWeb.ToString() }
            },
            AllowedScopes = new List<string>
            {
                IdentityServerConstants.StandardScopes.OpenId,
                IdentityServerConstants.StandardScopes.Profile,
                IdentityServerConstants.StandardScopes.Email,
                Scopes.OrchestratorApiUserAccess,
                Scopes.AiFabric,
                Scopes.StudioWebBackend,
                Scopes.StudioWebTypeCacheService,
                Scopes.DataService,
                Scopes.JamJamApi,
                Scopes.StudioWebDownloadOpenInDesktop,
                Scopes.LocalApi
            }
        };

        /// <summary>
        /// Same delegation setup and 100-day sliding refresh as the robot variant, but access
        /// tokens last 36000 s and the scopes are only openid, Orchestrator user access and local
        /// API.
        /// </summary>
        public static readonly Client StudioWebOrchestratorDelegationIdClient = new()
        {
            ClientId = WellKnownClientIds.StudioWebDelegationOrchestrator.ToString(),
            ClientName = "StudioWeb.DelegationOrchestrator",
            AccessTokenLifetime = (int)TimeSpan.FromHours(10).TotalSeconds,
            AllowedGrantTypes = { GrantTypesExtensions.AccessTokenDelegation },
            RefreshTokenUsage = TokenUsage.OneTimeOnly,
            RefreshTokenExpiration = TokenExpiration.Sliding,
            SlidingRefreshTokenLifetime = (int)TimeSpan.FromDays(100).TotalSeconds,
            UpdateAccessTokenClaimsOnRefresh = true,
            AlwaysIncludeUserClaimsInIdToken = true,
            RequireConsent = false,
            RequireClientSecret = false,
            RequirePkce = false,
            AllowOfflineAccess = true,
            Properties = new Dictionary<string, string>
            {
                { Clients.DelegationClientId, WellKnownClientIds.StudioWeb.ToString() }
            },
            AllowedScopes = new List<string>
            {
                IdentityServerConstants.StandardScopes.OpenId,
                Scopes.OrchestratorApiUserAccess,
                Scopes.LocalApi
            }
        };

        /// <summary>
        /// The narrowest StudioWeb delegation client: 120 s access tokens
        /// (TimeSpan.FromMinutes(2)), AllowOfflineAccess explicitly false so no refresh tokens are
        /// issued, and just openid plus the open-in-desktop scope.
        /// </summary>
        public static readonly Client StudioWebOpenInDesktopDelegationIdClient = new()
        {
            ClientId = WellKnownClientIds.StudioWebOpenInDesktopDelegationIdClient.ToString(),
            ClientName = "StudioWeb.DelegationOpenInDesktop",
            AccessTokenLifetime = (int)TimeSpan.FromMinutes(2).TotalSeconds,
            AllowedGrantTypes = { GrantTypesExtensions.AccessTokenDelegation },
            UpdateAccessTokenClaimsOnRefresh = true,
            AlwaysIncludeUserClaimsInIdToken = true,
            RequireConsent = false,
            RequireClientSecret = false,
            RequirePkce = false,
            AllowOfflineAccess = false,
            Properties = new Dictionary<string, string>
            {
                { Clients.DelegationClientId, WellKnownClientIds.StudioWeb.ToString() }
            },
            AllowedScopes = new List<string>
            {
                IdentityServerConstants.StandardScopes.OpenId,
                Scopes.StudioWebDownloadOpenInDesktop
            }
        };

        /// <summary>
        /// Delegation client bound to the BusinessUserPortalProcess id. It has the same lifetimes
        /// as BusinessUserPortalExtensionClient, with ConnectionServiceUser added to its scopes.
        /// </summary>
        public static readonly Client BusinessUserPortalProcessesExtensionClient = new()
        {
            ClientId = WellKnownClientIds.BusinessUserPortalExtensionForProcesses.ToString(),
            ClientName = "BusinessUserPortal.Process.Extension",
            AllowedGrantTypes = { GrantTypesExtensions.AccessTokenDelegation },
            AlwaysIncludeUserClaimsInIdToken = true,
            RequireConsent = false,
            AllowOfflineAccess = true,
            RequirePkce = false,
            AlwaysSendClientClaims = true,
            IdentityTokenLifetime = (int)TimeSpan.FromMinutes(5).TotalSeconds,
            AccessTokenLifetime = (int)TimeSpan.FromHours(10).TotalSeconds,
            AuthorizationCodeLifetime = 100,
            AbsoluteRefreshTokenLifetime = (int)TimeSpan.FromMinutes(200).TotalSeconds,
            SlidingRefreshTokenLifetime = (int)TimeSpan.FromMinutes(20).TotalSeconds,
            RequireClientSecret = false,
            Properties = new Dictionary<string, string>
            {
                { Clients.DelegationClientId, WellKnownClientIds.BusinessUserPortalProcess.ToString() }
            },
            AllowedScopes = new List<string>
            {
                Scopes.BusinessUserPortalProxyApi,
                Scopes.Oms,
                Scopes.OrchestratorApiUserAccess,
                Scopes.ConnectionServiceUser,
                Scopes.LocalApi
            }
        };

        /// <summary>
        /// Client-credentials client holding BusinessUserPortal proxy, OMS and Orchestrator
        /// user-access scopes, listed alongside the standard openid, profile and email scope names.
        /// </summary>
        public static readonly Client BusinessUserPortalProcessTestClient = new()
        {
            ClientId = WellKnownClientIds.BusinessUserPortalProcessTestClient.ToString(),
            ClientName = "BusinessUserPortal.Process.TestClient",
            AllowedGrantTypes = GrantTypes.ClientCredentials,
            RequireConsent = false,
            AllowedScopes = new List<string>
            {
                IdentityServerConstants.StandardScopes.OpenId,
                IdentityServerConstants.StandardScopes.Profile,
                IdentityServerConstants.StandardScopes.Email,
                Scopes.BusinessUserPortalProxyApi,
                Scopes.Oms,
                Scopes.OrchestratorApiUserAccess
            }
        };
        #endregion

        #region JamJam

        /// <summary>
        /// Client-credentials client carrying publisher=Apps, the same value as
        /// NotificationServiceAppsS2SClient. It holds JamJam, location, Orchestrator S2S and
        /// notification scopes.
        /// </summary>
        public static readonly Client JamJamS2SClient = new()
        {
            ClientId = WellKnownClientIds.JamJamS2S.ToString(),
            ClientName = "JamJam.S2S",
            AllowedGrantTypes = GrantTypes.ClientCredentials,
            RequireConsent = false,
            Claims = new List<ClientClaim>
            {
                new ClientClaim("publisher", "Apps")
            },
            AllowedScopes = new List<string>
            {
                IdentityServerConstants.LocalApi.ScopeName,
                Scopes.Oms,
                Scopes.JamJamApi,
                Scopes.Location,
                Scopes.OrchestratorApiS2sAccess,
                Scopes.NotificationService
            }
        };

        /// <summary>
        /// Public code+PKCE client using GrantTypes.Code, with 12-hour id and access tokens (43200
        /// s) and 100 s codes. RefreshTokenExpiration is sliding, but neither refresh lifetime is
        /// set, so the library defaults bound its refresh tokens. Its id is one of those named by
        /// ResourceCatalogOrchestratorDelegationClient.
        /// </summary>
        public static readonly Client JamJamClient = new()
        {
            ClientId = WellKnownClientIds.JamJam.ToString(),
            ClientName = "JamJam",
            AllowedGrantTypes = GrantTypes.Code,
            AlwaysIncludeUserClaimsInIdToken = true,
            RequireConsent = false,
            RequirePkce = true,
            AlwaysSendClientClaims = true,

            AuthorizationCodeLifetime = 100,
            RequireClientSecret = false,
            AllowOfflineAccess = true,

            RefreshTokenExpiration = TokenExpiration.Sliding,

            IdentityTokenLifetime = (int)TimeSpan.FromHours(12).TotalSeconds,
            AccessTokenLifetime = (int)TimeSpan.FromHours(12).TotalSeconds,
            AllowedScopes = new List<string>
            {
                Scopes.Oms,
                Scopes.OrchestratorApiUserAccess,
                Scopes.LocalApi,
                IdentityServerConstants.StandardScopes.OpenId,
                IdentityServerConstants.StandardScopes.Profile,
                IdentityServerConstants.StandardScopes.Email,
                Scopes.JamJamApi,
                Scopes.DataServiceApiUserAccess,
                Scopes.ConnectionService,
                Scopes.RCSFolderAuthorization
            }
        };
        #endregion

        #region Robot

        /// <summary>
        /// Scopes come from Constants.RobotS2SClientAllowedScopes, copied by ToList into a new
        /// list, so edits to this client's list leave that source untouched. Its id is also the one
        /// named by IntegrationServiceExtensionClient's delegation property.
        /// </summary>
        public static readonly Client RobotS2SClient = new()
        {
            ClientId = WellKnownClientIds.RobotS2S.ToString(),
            ClientName = "Robot.S2S",
            AllowedGrantTypes = GrantTypes.ClientCredentials,
            RequireConsent = false,
            AllowedScopes = Constants.RobotS2SClientAllowedScopes.ToList()
        };

        #endregion

        #region SecretRotationTestClient
        /// <summary>
        /// Client-credentials client with the local API scope as its only scope.
        /// </summary>
        public static readonly Client SecretRotationTestClient = new()
        {
            ClientId = WellKnownClientIds.SecretRotationTestClient.ToString(),
            ClientName = "SecretRotationTestClient",
            AllowedGrantTypes = GrantTypes.ClientCredentials,
            RequireConsent = false,
            AllowedScopes = new List<string>
            {
                IdentityServerConstants.LocalApi.ScopeName
            }
        };
        #endregion

        /// <summary>
        /// Public code+PKCE client whose three redirect URIs are fixed here; the authorize request
        /// must use one of them exactly as written. Access tokens last 7200 s. Refresh tokens are
        /// single-use and slide over 100 days (8640000 s) with no absolute cap (0), and claims are
        /// rebuilt on each refresh. A caller that refreshes at least once every 100 days keeps its
        /// session indefinitely.
        /// </summary>
        public static readonly Client RobotOpenIdClient = new()
        {
            ClientId = WellKnownClientIds.RobotOpenId.ToString(),
            ClientName = "Robot.OpenId",
            AllowedGrantTypes = GrantTypes.Code,
            AccessTokenLifetime = (int)TimeSpan.FromHours(2).TotalSeconds,
            RefreshTokenUsage = TokenUsage.OneTimeOnly,
            RefreshTokenExpiration = TokenExpiration.Sliding,
            SlidingRefreshTokenLifetime = (int)TimeSpan.FromDays(100).TotalSeconds,
            AbsoluteRefreshTokenLifetime = 0,
            UpdateAccessTokenClaimsOnRefresh = true,
            RedirectUris =
            {
                "https://robot-code-auth/",
                "com.uipath.robot.oidc://oauthredirect",
                "com.uipath.robot.oidc://oauthredirect?client_triggered_redirect=true"
            },
            AlwaysIncludeUserClaimsInIdToken = true,
            RequireConsent = false,
            RequireClientSecret = false,
            RequirePkce = true,
            AllowOfflineAccess = true,
            AllowedScopes = new List<string>
            {
                IdentityServerConstants.StandardScopes.OpenId,
                IdentityServerConstants.StandardScopes.Profile,
                IdentityServerConstants.StandardScopes.Email,
                Scopes.OrchestratorApiUserAccess,
                Scopes.AiFabric,
                Scopes.DataService,
                Scopes.JamJamApi,
                Scopes.TestManager,
                Scopes.StudioWebBackend,
                Scopes.StudioWebTypeCacheService,
                Scopes.ConnectionService,
                Scopes.ConnectionServiceUser,
                Scopes.LocalApi,
                Scopes.DocumentUnderstanding,
                Scopes.BusinessUserPortalProxyApi,
                Scopes.Oms,
                Scopes.InsightsIntegrations,
                Scopes.DUStorageService
            }
        };

        #region AiFabric

        /// <summary>
        /// Public code+PKCE client: 300 s id tokens, 36000 s access tokens, 100 s codes, and
        /// refresh limits of 12000 s absolute and 1200 s sliding.
        /// </summary>
        public static readonly Client AiFabricAppClient = new()
        {
            ClientId = WellKnownClientIds.AiFabricApp.ToString(),
            ClientName = "AiFabric.App",
            AllowedGrantTypes = { GrantType.AuthorizationCode },
                AlwaysIncludeUserClaimsInIdToken = true,
            RequireConsent = false,
            AllowOfflineAccess = true,
            RequirePkce = true,
            AlwaysSendClientClaims = true,
            IdentityTokenLifetime = (int)TimeSpan.FromMinutes(5).TotalSeconds,
            AccessTokenLifetime = (int)TimeSpan.FromHours(10).TotalSeconds,
            AuthorizationCodeLifetime = 100,
            AbsoluteRefreshTokenLifetime = (int)TimeSpan.FromMinutes(200).TotalSeconds,
            SlidingRefreshTokenLifetime = (int)TimeSpan.FromMinutes(20).TotalSeconds,
            RequireClientSecret = false,
            AllowedScopes = new List<string>
            {
                Scopes.LocalApi,
                IdentityServerConstants.StandardScopes.OpenId,
                IdentityServerConstants.StandardScopes.Profile,
                IdentityServerConstants.StandardScopes.Email,
                Scopes.OrchestratorApiUserAccess,
                Scopes.AiFabric,
                Scopes.Oms,
                Scopes.DUStorageService
            }
        };

        /// <summary>
        /// Client-credentials client with one-day tokens (86400 s) and the publisher=aifabric
        /// client claim. Its scopes mix Scopes constants with the literal OR.Users name and add
        /// message-bus and DU event scopes. No local API scope is listed.
        /// </summary>
        public static readonly Client AiFabricS2SClient = new()
        {
            ClientId = WellKnownClientIds.AiFabricS2S.ToString(),
            ClientName = "AiFabric.S2S",
            AllowedGrantTypes = GrantTypes.ClientCredentials,
            RequireConsent = false,
            AccessTokenLifetime = (int)TimeSpan.FromDays(1).TotalSeconds,
            Claims = new List<ClientClaim>
            {
                new ClientClaim("publisher", "aifabric")
            },
            AllowedScopes = new List<string>
            {
                Scopes.ManageLicense,
                Scopes.Oms,
                Scopes.TaskMining,
                Scopes.OrchestratorApiS2sAccess,
                "OR.Users",
                Scopes.DUMetering,
                Scopes.NotificationService,
                Scopes.ResourceCatalogService,

                // MessageBus Scopes
                Scopes.MBSubscriberResourceCatalog,
                Scopes.MBPublisherRCS,
                Scopes.MBPublisherAiCenter,

                // DU extraction v2 scopes
                Scopes.DUStorageService,
                Scopes.DUEventRead,
                Scopes.DUEventWrite,
                Scopes.DUEventWebhook,
                Scopes.KmsRead
            }
        };

        /// <summary>
        /// Single-scope client with 86400 s tokens. The AppMgr and DM Saas clients below have the
        /// same one-scope, one-day shape.
        /// </summary>
        public static readonly Client AiFabricRecoveryS2SClient = new()
        {
            ClientId = WellKnownClientIds.AiFabricRecoveryS2S.ToString(),
            ClientName = "AiFabric.Recovery.S2S",
            AllowedGrantTypes = GrantTypes.ClientCredentials,
            RequireConsent = false,
            AccessTokenLifetime = (int)TimeSpan.FromDays(1).TotalSeconds,
            AllowedScopes = new List<string>
            {
                Scopes.AiFabricRecovery
            }
        };

        /// <summary>
        /// Holds only the DatasetUpload scope, with one-day tokens.
        /// </summary>
        public static readonly Client AiFabricAppMgrS2SClient = new()
        {
            ClientId = WellKnownClientIds.AiFabricAppMgrS2S.ToString(),
            ClientName = "AiFabricAppMgr.S2S",
            AllowedGrantTypes = GrantTypes.ClientCredentials,
            RequireConsent = false,
            AccessTokenLifetime = (int)TimeSpan.FromDays(1).TotalSeconds,
            AllowedScopes = new List<string>
            {
                Scopes.DatasetUpload
            }
        };

        /// <summary>
        /// Holds only the DataManagerSass scope, with one-day tokens. DUS2SClient also lists this
        /// scope.
        /// </summary>
        public static readonly Client AiFabricDMSaasS2SClient = new()
        {
            ClientId = WellKnownClientIds.AiFabricDMSaasS2S.ToString(),
            ClientName = "AiFabric.DM.Saas.S2S",
            AllowedGrantTypes = GrantTypes.ClientCredentials,
            RequireConsent = false,
            AccessTokenLifetime = (int)TimeSpan.FromDays(1).TotalSeconds,
            AllowedScopes = new List<string>
            {
                Scopes.DataManagerSass
            }
        };

        #endregion

        #region RoboticsOps

        /// <summary>
        /// Client-credentials client with governance, feeds, source-control, pipeline and
        /// Orchestrator scopes. OR.Execution and OR.Settings are literal scope names placed next to
        /// the ORFolders and ORJobs constants.
        /// </summary>
        public static readonly Client RoboticsOpsS2SClient = new()
        {
            ClientId = WellKnownClientIds.RoboticsOpsS2S.ToString(),
            ClientName = "RoboticsOps.S2S",
            AllowedGrantTypes = GrantTypes.ClientCredentials,
            RequireConsent = false,
            AllowedScopes = new List<string>
            {
                IdentityServerConstants.LocalApi.ScopeName,
                Scopes.Oms,
                Scopes.Directory,
                Scopes.ManageLicense,
                Scopes.Governance,
                Scopes.FeedsManagement,
                Scopes.SourceControl,
                Scopes.Pipelines,
                Scopes.TenantAuthorizationFullAccess,
                Scopes.OrchestratorApiS2sAccess,
                Scopes.AuditWrite,
                Scopes.MoveService,
                "OR.Execution",
                "OR.Settings",
                Scopes.ORFolders,
                Scopes.ORJobs
            }
        };

        /// <summary>
        /// Public code+PKCE client with 43200 s tokens, 100 s codes, and refresh limits of 12000 s
        /// absolute and 1200 s sliding. AllowOfflineAccess is not set here, so it keeps the library
        /// default.
        /// </summary>
        public static readonly Client RoboticsOpsOpenIdClient = new()
        {
            ClientId = WellKnownClientIds.RoboticsOpsOpenId.ToString(),
            ClientName = "RoboticsOps.OpenId",
            AllowedGrantTypes = GrantTypes.Code,
            AlwaysIncludeUserClaimsInIdToken = true,
            RequireConsent = false,
            RequirePkce = true,
            AlwaysSendClientClaims = true,
            IdentityTokenLifetime = (int)TimeSpan.FromHours(12).TotalSeconds,
            AccessTokenLifetime = (int)TimeSpan.FromHours(12).TotalSeconds,
            AuthorizationCodeLifetime = 100,
            AbsoluteRefreshTokenLifetime = (int)TimeSpan.FromMinutes(200).TotalSeconds,
            SlidingRefreshTokenLifetime = (int)TimeSpan.FromMinutes(20).TotalSeconds,
            RequireClientSecret = false,
            AllowedScopes = new List<string>
            {
                IdentityServerConstants.StandardScopes.OpenId,
                IdentityServerConstants.StandardScopes.Profile,
                IdentityServerConstants.StandardScopes.Email,
                Scopes.LocalApi,
                Scopes.StudioWebBackend,
                Scopes.StudioWebTypeCacheService,
                Scopes.AutomationSolutions
            }
        };

        #endregion

        #region AutomationHub

        /// <summary>
        /// Client-credentials client with tenant, partition, licence, location and access-policy
        /// scopes, plus AutomationHub system access, settings read and insights integrations.
        /// </summary>
        public static readonly Client AutomationHubS2SClient = new()
        {
            ClientId = WellKnownClientIds.AutomationHubS2S.ToString(),
            ClientName = "AutomationHub.S2S",
            AllowedGrantTypes = GrantTypes.ClientCredentials,
            RequireConsent = false,
            AllowedScopes = new List<string>
            {
                IdentityServerConstants.LocalApi.ScopeName,
                Scopes.TenantAuthorizationFullAccess,
                Scopes.Directory,
                Scopes.PartitionManagement,
                Scopes.ManageLicense,
                Scopes.Oms,
                Scopes.Location,
                Scopes.AccessPolicyApim,
                Scopes.AutomationHubSystemAccess,
                Scopes.SettingsRead,
                Scopes.InsightsIntegrations
            }
        };

        /// <summary>
        /// Implicit browser client: tokens return through the redirect, hence
        /// AllowAccessTokensViaBrowser. They last 36000 s, and the implicit flow issues no refresh
        /// tokens.
        /// </summary>
        public static readonly Client AutomationHubAppClient = new()
        {
            ClientId = WellKnownClientIds.AutomationHubApp.ToString(),
            ClientName = "AutomationHub.App",
            AllowedGrantTypes = GrantTypes.Implicit,
            AlwaysIncludeUserClaimsInIdToken = true,
            RequireConsent = false,
            RequirePkce = false,
            RequireClientSecret = false,
            AllowAccessTokensViaBrowser = true,
            IdentityTokenLifetime = (int)TimeSpan.FromHours(10).TotalSeconds,
            AccessTokenLifetime = (int)TimeSpan.FromHours(10).TotalSeconds,
            AllowedScopes = new List<string>
            {
                IdentityServerConstants.StandardScopes.OpenId,
                IdentityServerConstants.StandardScopes.Profile,
                IdentityServerConstants.StandardScopes.Email,
                Scopes.LocalApi,
                Scopes.Oms,
                Scopes.OrchestratorApiUserAccess,
                Scopes.ConnectionService
            }
        };
        #endregion

        #region Mobile
        /// <summary>
        /// Public code+PKCE client for a custom-scheme redirect. RedirectUris and
        /// PostLogoutRedirectUris are compared as exact strings, so the single-slash and
        /// double-slash forms are listed as separate entries, as are the variants with the
        /// client_triggered_redirect query. No token lifetimes are set here, so library defaults
        /// apply. offline_access is both allowed and in the scope list.
        /// </summary>
        public static readonly Client MobileOpenIdClient = new()
        {
            ClientId = WellKnownClientIds.MobileOpenId.ToString(),
            ClientName = "Orchestrator.Mobile.OpenId",
            RequireClientSecret = false,
            RequireConsent = false,
            AlwaysIncludeUserClaimsInIdToken = true,
            AllowedGrantTypes = GrantTypes.Code,
            RequirePkce = true,
            AllowOfflineAccess = true, // required as silent sign-in uses this according to documentation
            PostLogoutRedirectUris = {
                "com.uipath.orchestrator.mobile:/oauthredirect",
                "com.uipath.orchestrator.mobile://oauthredirect",
            },
            RedirectUris = {
                "com.uipath.orchestrator.mobile:/oauthredirect",
                "com.uipath.orchestrator.mobile:/oauthredirect?client_triggered_redirect=true",
                "com.uipath.orchestrator.mobile://oauthredirect?client_triggered_redirect=true",
            },
            AllowedScopes = new List<string>
            {
                Scopes.Oms,
                Scopes.OrchestratorApiUserAccess,
                Scopes.LocalApi,
                IdentityServerConstants.StandardScopes.OpenId,
                IdentityServerConstants.StandardScopes.OfflineAccess,
                IdentityServerConstants.StandardScopes.Profile,
                IdentityServerConstants.StandardScopes.Email,
                Scopes.TenantAuthorizationFullAccess,
                Scopes.Directory
            }
        };
        #endregion

        #region Hypervisor

        /// <summary>
        /// Public code+PKCE client with 36000 s tokens and single-use refresh tokens that slide
        /// over 100 days (8640000 s). A token refreshed within each 100-day window keeps working.
        /// OR.Settings and OR.Monitoring are literal scope names.
        /// </summary>
        public static readonly Client HypervisorOpenIdClient = new()
        {
            ClientId = WellKnownClientIds.HypervisorOpenId.ToString(),
            ClientName = "Hypervisor.OpenId",
            AllowedGrantTypes = GrantTypes.Code,
            AlwaysIncludeUserClaimsInIdToken = true,
            RequireConsent = false,
            RequirePkce = true,
            AllowOfflineAccess = true,
            IdentityTokenLifetime = (int)TimeSpan.FromHours(10).TotalSeconds,
            AccessTokenLifetime = (int)TimeSpan.FromHours(10).TotalSeconds,
            AbsoluteRefreshTokenLifetime = 0, // forever
            SlidingRefreshTokenLifetime = (int)TimeSpan.FromDays(100).TotalSeconds,
            RefreshTokenExpiration = TokenExpiration.Sliding,
            RequireClientSecret = false,
            RefreshTokenUsage = TokenUsage.OneTimeOnly,
            AllowedScopes = new List<string>
            {
                IdentityServerConstants.StandardScopes.OpenId,
                IdentityServerConstants.StandardScopes.Profile,
                IdentityServerConstants.StandardScopes.Email,
                Scopes.LocalApi,
                Scopes.OrchestratorApiUserAccess,
                Scopes.ManageLicense,
                "OR.Settings",
                "OR.Monitoring"
            }
        };

        /// <summary>
        /// Client-credentials client with the publisher=hypervisor client claim and the literal
        /// OR.Settings, OR.Monitoring and OR.Hypervisor scopes. It also holds message-bus,
        /// notification, audit, access-policy and client-template scopes. The group headings inside
        /// the list only arrange entries and have no effect on what is granted.
        /// </summary>
        public static readonly Client HypervisorS2SClient = new()
        {
            ClientId = WellKnownClientIds.HypervisorS2S.ToString(),
            ClientName = "Hypervisor.S2S",
            AllowedGrantTypes = GrantTypes.ClientCredentials,
            RequireConsent = false,
            Claims = new List<ClientClaim>
            {
                new ClientClaim("publisher", "hypervisor")
            },
            AllowedScopes = new List<string>
            {
                IdentityServerConstants.LocalApi.ScopeName,
                Scopes.OrchestratorApiS2sAccess,
                Scopes.TenantAuthorizationFullAccess,
                Scopes.ManageLicense,
                Scopes.MessageBus,
                Scopes.HypervisorTenantApiAccess,
                Scopes.Oms,
                "OR.Settings",
                "OR.Monitoring",
                "OR.Hypervisor",

                // MessageBus Scopes
                Scopes.HypervisorPublisher,

                // Notification Service Scopes
                Scopes.NotificationService,
                Scopes.AuditWrite,
                Scopes.AccessPolicyManagementService,
                Scopes.AccessPolicyManagementServiceInternal,
                Scopes.ClientTemplateManagement
            }
        };
        #endregion

        #region Insights

        /// <summary>
        /// Client-credentials client with the publisher=Insights client claim. InsightsLogexClient
        /// below holds the same scopes except NotificationService and defines no claim.
        /// </summary>
        public static readonly Client InsightsClient = new()
        {
            ClientId = WellKnownClientIds.Insights.ToString(),
            ClientName = "Insights",
            AllowedGrantTypes = GrantTypes.ClientCredentials,
            RequireConsent = false,
            Claims = new List<ClientClaim>
            {
                new ClientClaim("publisher", "Insights")
            },
            AllowedScopes = new List<string>
            {
                Scopes.Insights,
                Scopes.InsightsApiS2sAccess,
                Scopes.InsightsIntegrations,
                Scopes.InsightsRealTimeData,
                Scopes.Oms,
                Scopes.Directory,
                IdentityServerConstants.LocalApi.ScopeName,
                Scopes.ManageLicense,
                Scopes.NotificationService,
                Scopes.OrchestratorApiS2sAccess,
                Scopes.TenantAuthorizationFullAccess,
                "OR.Settings"
            }
        };

        /// <summary>
        /// Implicit browser client: tokens come back through the redirect and last 36000 s, with no
        /// refresh tokens.
        /// </summary>
        public static readonly Client InsightsImplicitOpenIdClient = new()
        {
            ClientId = WellKnownClientIds.InsightsImplicitOpenId.ToString(),
            ClientName = "InsightsImplicit.OpenId",
            AllowedGrantTypes = GrantTypes.Implicit,
            AlwaysIncludeUserClaimsInIdToken = true,
            RequireConsent = false,
            RequirePkce = false,
            RequireClientSecret = false,
            AllowAccessTokensViaBrowser = true,
            IdentityTokenLifetime = (int)TimeSpan.FromHours(10).TotalSeconds,
            AccessTokenLifetime = (int)TimeSpan.FromHours(10).TotalSeconds,
            AllowedScopes = new List<string>
            {
                Scopes.Insights,
                IdentityServerConstants.StandardScopes.OpenId,
                IdentityServerConstants.StandardScopes.Profile,
                IdentityServerConstants.StandardScopes.Email,
                Scopes.Tenant,
                Scopes.Directory,
                IdentityServerConstants.LocalApi.ScopeName,
                Scopes.ManageLicense,
                Scopes.OrchestratorApiUserAccess
            }
        };

        /// <summary>
        /// PKCE counterpart of the implicit Insights client: 300 s id and access tokens and 100 s
        /// codes. Single-use sliding refresh tokens with default lifetimes keep the session going.
        /// </summary>
        public static readonly Client InsightsShortLivedOpenIdClient = new()
        {
            ClientId = WellKnownClientIds.InsightsPkceShortLived.ToString(),
            ClientName = "InsightsPkce.ShortLived",
            AllowedGrantTypes = { GrantType.AuthorizationCode },
            AlwaysIncludeUserClaimsInIdToken = true,
            RequireConsent = false,
            AllowOfflineAccess = true,
            RequirePkce = true,

            IdentityTokenLifetime = 300,
            AccessTokenLifetime = 300,
            AuthorizationCodeLifetime = 100,

            RequireClientSecret = false,
            AllowAccessTokensViaBrowser = true,
            RefreshTokenUsage = TokenUsage.OneTimeOnly,
            RefreshTokenExpiration = TokenExpiration.Sliding,
            AllowedScopes = new List<string>
            {
                Scopes.Insights,
                Scopes.Oms,
                IdentityServerConstants.StandardScopes.OpenId,
                IdentityServerConstants.StandardScopes.Profile,
                IdentityServerConstants.StandardScopes.Email,
                IdentityServerConstants.StandardScopes.OfflineAccess,
                Scopes.Tenant,
                Scopes.Directory,
                IdentityServerConstants.LocalApi.ScopeName,
                Scopes.ManageLicense,
                Scopes.OrchestratorApiUserAccess
            }
        };

        /// <summary>
        /// Implicit client with one-hour (3600 s) id and access tokens, a tenth of the 36000 s used
        /// by InsightsImplicitOpenIdClient.
        /// </summary>
        public static readonly Client InsightsEmbedderImplicitOpenIdClient = new()
        {
            ClientId = WellKnownClientIds.InsightsEmbedderImplicitOpenId.ToString(),
            ClientName = "InsightsEmbedderImplicit.OpenId",
            AllowedGrantTypes = GrantTypes.Implicit,
            AlwaysIncludeUserClaimsInIdToken = true,
            RequireConsent = false,
            RequireClientSecret = false,
            RequirePkce = false,
            AllowAccessTokensViaBrowser = true,
            IdentityTokenLifetime = (int)TimeSpan.FromHours(1).TotalSeconds,
            AccessTokenLifetime = (int)TimeSpan.FromHours(1).TotalSeconds,
            AllowedScopes = new List<string>
            {
                IdentityServerConstants.StandardScopes.OpenId,
                IdentityServerConstants.StandardScopes.Profile,
                IdentityServerConstants.StandardScopes.Email,
                IdentityServerConstants.LocalApi.ScopeName,
                Scopes.Oms,
                Scopes.OrchestratorApiUserAccess,
                Scopes.ConnectionService,
                Scopes.Insights,
                Scopes.InsightsIntegrations
            }
        };

        /// <summary>
        /// Client-credentials client with the Insights scope set and no client claims.
        /// </summary>
        public static readonly Client InsightsLogexClient = new()
        {
            ClientId = WellKnownClientIds.InsightsLogex.ToString(),
            ClientName = "InsightsLogex",
            AllowedGrantTypes = GrantTypes.ClientCredentials,
            RequireConsent = false,
            AllowedScopes = new List<string>
            {
                Scopes.Insights,
                Scopes.InsightsApiS2sAccess,
                Scopes.InsightsIntegrations,
                Scopes.InsightsRealTimeData,
                Scopes.Oms,
                Scopes.Directory,
                IdentityServerConstants.LocalApi.ScopeName,
                Scopes.ManageLicense,
                Scopes.OrchestratorApiS2sAccess,
                Scopes.TenantAuthorizationFullAccess,
                "OR.Settings"
            }
        };
        #endregion

        #region ProcessMiningClients

        /// <summary>
        /// Client-credentials client with five scopes: local API, tenant authorization, OMS,
        /// directory and access-policy APIM.
        /// </summary>
        public static readonly Client ProcessMiningS2SClient = new()
        {
            ClientId = WellKnownClientIds.ProcessMiningS2S.ToString(),
            ClientName = "ProcessMining.S2S",
            AllowedGrantTypes = GrantTypes.ClientCredentials,
            RequireConsent = false,
            AllowedScopes = new List<string>
            {
                IdentityServerConstants.LocalApi.ScopeName,
                Scopes.TenantAuthorizationFullAccess,
                Scopes.Oms,
                Scopes.Directory,
                Scopes.AccessPolicyApim
            }
        };

        /// <summary>
        /// Public code+PKCE client with 43200 s tokens, 100 s codes, and refresh limits of 12000 s
        /// absolute and 1200 s sliding. AutomationHub is a literal scope name.
        /// </summary>
        public static readonly Client ProcessMiningOpenIdClient = new()
        {
            ClientId = WellKnownClientIds.ProcessMiningOpenId.ToString(),
            ClientName = "ProcessMining.OpenId",
            AllowedGrantTypes = GrantTypes.Code,
            AlwaysIncludeUserClaimsInIdToken = true,
            AllowOfflineAccess = true,
            RequireConsent = false,
            RequirePkce = true,
            AlwaysSendClientClaims = true,
            IdentityTokenLifetime = (int)TimeSpan.FromHours(12).TotalSeconds,
            AccessTokenLifetime = (int)TimeSpan.FromHours(12).TotalSeconds,
            AuthorizationCodeLifetime = 100,
            AbsoluteRefreshTokenLifetime = (int)TimeSpan.FromMinutes(200).TotalSeconds,
            SlidingRefreshTokenLifetime = (int)TimeSpan.FromMinutes(20).TotalSeconds,
            RequireClientSecret = false,
            AllowedScopes = new List<string>
            {
                IdentityServerConstants.StandardScopes.OpenId,
                IdentityServerConstants.StandardScopes.Profile,
                IdentityServerConstants.StandardScopes.Email,
                IdentityServerConstants.StandardScopes.OfflineAccess,
                Scopes.LocalApi,
                Scopes.Tenant,
                Scopes.ProcessMining,
                Scopes.Directory,
                "AutomationHub"
            }
        };

        #endregion ProcessMiningClients

        #region FirstPartyServiceTest
        /// <summary>
        /// Private field. Type.GetFields() without binding flags returns public fields only, so
        /// AllClients does not include this client even though its type is Client.
        /// </summary>
        private static readonly Client FirstPartyServiceTestClient = new()
        {
            ClientId = WellKnownClientIds.FirstPartyServiceTest.ToString(),
            ClientName = "FirstPartyServiceTest",
            AllowedGrantTypes = GrantTypes.ClientCredentials,
            RequireConsent = false,
            AllowedScopes = new List<string>
            {
                Scopes.FirstPartyServiceTest
            }
        };
        #endregion

        #region ServiceRegistryReleaseS2S
        /// <summary>
        /// Client-credentials client whose only scope is Location.
        /// </summary>
        public static readonly Client ServiceRegistryReleaseS2SClient = new Client
        {
            ClientId = WellKnownClientIds.ServiceRegistryRelease.ToString(),
            ClientName = "ServiceRegistryRelease",
            AllowedGrantTypes = GrantTypes.ClientCredentials,
            RequireConsent = false,
            AllowedScopes = new List<string>
            {
                Scopes.Location
            }
        };
        #endregion ServiceRegistryReleaseS2S

        #region Gateway Api
        /// <summary>
        /// Location-only client whose access tokens last 604799 s: FromDays(7) is 604800 s, minus
        /// one. Member order inside an object initializer does not matter, so setting
        /// AccessTokenLifetime after AllowedScopes changes nothing.
        /// </summary>
        public static readonly Client GatewayClient = new()
        {
            ClientId = WellKnownClientIds.Gateway.ToString(),
            ClientName = "Gateway",
            AllowedGrantTypes = GrantTypes.ClientCredentials,
            RequireConsent = false,
            AllowedScopes = new List<string>
            {
                Scopes.Location
            },

            AccessTokenLifetime = (int)TimeSpan.FromDays(7).TotalSeconds - 1 // 7 days - 1 second
        };
        #endregion Gateway Api

        #region Metering (UiPath.Metering.Api)
        /// <summary>
        /// Client-credentials client with ManageLicense as its only scope and 86400 s tokens.
        /// </summary>
        public static readonly Client DUMeteringClient = new()
        {
            ClientId = WellKnownClientIds.DUMeteringS2S.ToString(),
            ClientName = "Du.Metering.S2S",
            AllowedGrantTypes = GrantTypes.ClientCredentials,
            RequireConsent = false,
            AccessTokenLifetime = (int)TimeSpan.FromDays(1).TotalSeconds,
            AllowedScopes = new List<string>
            {
                Scopes.ManageLicense,
            }
        };
        #endregion Metering

        /// <summary>
        /// Client-credentials client holding both Audit and AuditWrite, plus tenant, directory,
        /// OMS, move and licence scopes.
        /// </summary>
        public static readonly Client AuditClient = new()
        {
            ClientId = WellKnownClientIds.Audit.ToString(),
            ClientName = "Audit",
            AllowedGrantTypes = GrantTypes.ClientCredentials,
            RequireConsent = false,
            AllowedScopes = new List<string>
            {
                IdentityServerConstants.LocalApi.ScopeName,
                Scopes.Directory,
                Scopes.TenantAuthorizationFullAccess,
                Scopes.Oms,
                Scopes.MoveService,
                Scopes.Audit,
                Scopes.AuditWrite,
                Scopes.ManageLicense
            }
        };

        #region TaskMining

        /// <summary>
        /// Public hybrid-flow client with PKCE: GrantTypes.Hybrid lets the authorize response
        /// return an id token alongside the code. Refresh tokens are single-use and slide over 100
        /// days with no absolute cap, and claims are rebuilt on refresh. Its identity scope names
        /// come from Scopes.OpenId, Scopes.Profile and Scopes.Email rather than
        /// IdentityServerConstants.StandardScopes.
        /// </summary>
        public static readonly Client TaskMiningOpenIdClient = new()
        {
            ClientId = WellKnownClientIds.TaskMiningOpenId.ToString(),
            ClientName = "TaskMining.OpenId",
            RefreshTokenUsage = TokenUsage.OneTimeOnly,
            RefreshTokenExpiration = TokenExpiration.Sliding,
            SlidingRefreshTokenLifetime = (int)TimeSpan.FromDays(100).TotalSeconds,
            AbsoluteRefreshTokenLifetime = 0,
            UpdateAccessTokenClaimsOnRefresh = true,
            AlwaysIncludeUserClaimsInIdToken = true,
            RequireConsent = false,
            RequireClientSecret = false,
            AllowedGrantTypes = GrantTypes.Hybrid,
            RequirePkce = true,
            AllowOfflineAccess = true,
            AllowedScopes = new List<string>
            {
                Scopes.OpenId,
                Scopes.Profile,
                Scopes.Email,
                Scopes.LocalApi,
                Scopes.Oms,
                Scopes.ManageLicense,
                Scopes.AiFabric,
                Scopes.TaskMining
            }
        };

        /// <summary>
        /// Public code+PKCE client: 300 s id tokens, 3600 s access tokens and 100 s codes.
        /// Single-use sliding refresh tokens renew 86400 s at a time within a 2592000 s (30-day)
        /// absolute limit.
        /// </summary>
        public static readonly Client TaskMiningTokenClient = new()
        {
            ClientId = WellKnownClientIds.TaskMiningToken.ToString(),
            ClientName = "TaskMining.Token",
            AllowedGrantTypes = { GrantType.AuthorizationCode },
            AlwaysIncludeUserClaimsInIdToken = true,
            AllowAccessTokensViaBrowser = true,
            RequireConsent = false,
            RequireClientSecret = false,
            IdentityTokenLifetime = (int)TimeSpan.FromMinutes(5).TotalSeconds,
            AccessTokenLifetime = (int)TimeSpan.FromHours(1).TotalSeconds,
            AuthorizationCodeLifetime = 100,
            AbsoluteRefreshTokenLifetime = (int)TimeSpan.FromDays(30).TotalSeconds,
            RefreshTokenUsage = TokenUsage.OneTimeOnly,
            RefreshTokenExpiration = TokenExpiration.Sliding,
            SlidingRefreshTokenLifetime = (int)TimeSpan.FromHours(24).TotalSeconds,
            AllowOfflineAccess = true,
            RequirePkce = true,
            AlwaysSendClientClaims = true,
            AllowedScopes = new List<string>
            {
                Scopes.OpenId,
                Scopes.Profile,
                Scopes.Email,
                Scopes.LocalApi,
                Scopes.Oms,
                Scopes.ManageLicense,
                Scopes.AiFabric,
                Scopes.TaskMining,
                Scopes.DUMetering,
            }
        };

        /// <summary>
        /// Client-credentials client with the publisher=taskmining client claim. Claims is set
        /// after AllowedScopes, and initializer order does not affect the result.
        /// </summary>
        public static readonly Client TaskMiningS2SClient = new()
        {
            ClientId = WellKnownClientIds.TaskMiningS2S.ToString(),
            ClientName = "TaskMining.S2s",
            AllowedGrantTypes = GrantTypes.ClientCredentials,
            RequireConsent = false,
            AllowedScopes = new List<string>
            {
                Scopes.TenantAuthorizationFullAccess,
                Scopes.LocalApi,
                Scopes.Oms,
                Scopes.ManageLicense,
                Scopes.TaskMining,
                Scopes.AiFabric,
                Scopes.AICenterAPIAccess,
                Scopes.NotificationService,
                Scopes.DUMetering
            },
            Claims = new List<ClientClaim>
            {
                new ClientClaim("publisher", "taskmining")
            }
        };

        /// <summary>
        /// Public code+PKCE client with 43200 s access tokens and single-use refresh tokens that
        /// slide over 100 days with no absolute cap. Its eight scopes match
        /// TaskMiningOpenIdClient's.
        /// </summary>
        public static readonly Client TaskMiningAuthCodeClient = new()
        {
            ClientId = WellKnownClientIds.TaskMiningAuthCode.ToString(),
            ClientName = "TaskMining.AuthCode",
            AccessTokenLifetime = (int)TimeSpan.FromHours(12).TotalSeconds,
            AllowedGrantTypes = GrantTypes.Code,
            RefreshTokenUsage = TokenUsage.OneTimeOnly,
            RefreshTokenExpiration = TokenExpiration.Sliding,
            SlidingRefreshTokenLifetime = (int)TimeSpan.FromDays(100).TotalSeconds,
            AbsoluteRefreshTokenLifetime = 0,
            UpdateAccessTokenClaimsOnRefresh = true,
            AlwaysIncludeUserClaimsInIdToken = true,
            RequireConsent = false,
            RequireClientSecret = false,
            RequirePkce = true,
            AllowOfflineAccess = true,
            AllowedScopes = new List<string>
            {
                Scopes.OpenId,
                Scopes.Profile,
                Scopes.Email,
                Scopes.LocalApi,
                Scopes.Oms,
                Scopes.ManageLicense,
                Scopes.AiFabric,
                Scopes.TaskMining
            }
        };
        #endregion TaskMining

        #region DocumentUnderstanding

        /// <summary>
        /// Public code+PKCE client with 300 s id tokens, 36000 s access tokens, 100 s codes, and
        /// refresh limits of 12000 s absolute and 1200 s sliding. Du.Digitizer and
        /// Du.ClassificationManager are literal scope names.
        /// </summary>
        public static readonly Client DUAppClient = new()
        {
            ClientId = WellKnownClientIds.DUApp.ToString(),
            ClientName = "Du.App",
            AllowedGrantTypes = { GrantType.AuthorizationCode },
            AlwaysIncludeUserClaimsInIdToken = true,
            RequireConsent = false,
            AllowOfflineAccess = true,
            RequirePkce = true,
            AlwaysSendClientClaims = true,
            IdentityTokenLifetime = (int)TimeSpan.FromMinutes(5).TotalSeconds,
            AccessTokenLifetime = (int)TimeSpan.FromHours(10).TotalSeconds,
            AuthorizationCodeLifetime = 100,
            AbsoluteRefreshTokenLifetime = (int)TimeSpan.FromMinutes(200).TotalSeconds,
            SlidingRefreshTokenLifetime = (int)TimeSpan.FromMinutes(20).TotalSeconds,
            RequireClientSecret = false,
            AllowedScopes = new List<string>
            {
                IdentityServerConstants.StandardScopes.OpenId,
                IdentityServerConstants.StandardScopes.Profile,
                IdentityServerConstants.StandardScopes.Email,
                Scopes.DocumentUnderstanding,
                Scopes.DUApp,
                Scopes.DUAppService,
                Scopes.DUDocumentManager,
                "Du.Digitizer",
                Scopes.DUTemplateModel,
                "Du.ClassificationManager",
                Scopes.ManageLicense,
                Scopes.Oms,
                Scopes.OrchestratorApiUserAccess,
                Scopes.LocalApi,
                Scopes.StudioWebBackend,
                Scopes.StudioWebTypeCacheService
            }
        };

        /// <summary>
        /// Client-credentials client with one-day tokens. Its scopes mix DU service scopes,
        /// Orchestrator scopes and the literal Du.Digitizer.Service and
        /// Du.ClassificationManager.Service names.
        /// </summary>
        public static readonly Client DUS2SClient = new()
        {
            ClientId = WellKnownClientIds.DUS2S.ToString(),
            ClientName = "Du.S2S",
            AllowedGrantTypes = GrantTypes.ClientCredentials,
            RequireConsent = false,
            AccessTokenLifetime = (int)TimeSpan.FromDays(1).TotalSeconds,
            AllowedScopes = new List<string>
            {
                Scopes.ManageLicense,
                Scopes.DocumentUnderstanding,
                Scopes.DocumentUnderstandingAdmin,
                Scopes.DUManageTenants,
                "Du.Digitizer.Service",
                Scopes.DUClassification,
                Scopes.DUExtraction,
                Scopes.DUValidation,

                Scopes.DUStorageService,
                Scopes.DUEventRead,
                Scopes.DUEventWrite,
                Scopes.DUEventWebhook,
                Scopes.DUServiceProvisioning,
                Scopes.DUGdprCleanup,
                "Du.ClassificationManager.Service",
                Scopes.DUMetering,
                Scopes.Oms,
                Scopes.OrchestratorApiS2sAccess,

                Scopes.ORAdministrationWrite,
                Scopes.ORFolders,
                Scopes.ORTasks,
                Scopes.DataManagerSass,
                Scopes.DatasetUpload,
                Scopes.MoveService,
                Scopes.InsightsIntegrations,
                Scopes.KmsRead,
                Scopes.DUAIProxy
            }
        };
        #endregion DocumentUnderstanding

        #region TestManager
        /// <summary>
        /// Allows both hybrid and client-credentials grants, so the same client id serves user
        /// sign-in and service calls. RequirePkce is false, and RequireClientSecret keeps its
        /// library default. Refresh tokens are reusable and sliding with default lifetimes.
        /// FrontChannelLogoutSessionRequired = true adds the session id to front-channel logout
        /// requests.
        /// </summary>
        public static readonly Client TestManagerOpenIdClient = new()
        {
            ClientId = WellKnownClientIds.TestManagerOpenId.ToString(),
            ClientName = "TestManager.OpenId",
            AllowedGrantTypes = GrantTypes.HybridAndClientCredentials,
            AlwaysIncludeUserClaimsInIdToken = true,
            RequireConsent = false,
            RequirePkce = false,
            AlwaysSendClientClaims = true,
            AuthorizationCodeLifetime = 100,
            FrontChannelLogoutSessionRequired = true,
            AllowOfflineAccess = true,
            RefreshTokenExpiration = TokenExpiration.Sliding,
            RefreshTokenUsage = TokenUsage.ReUse,
            AllowedScopes = new List<string>
            {
                Scopes.OpenId,
                Scopes.Profile,
                Scopes.Email,
                Scopes.Tenant,
                Scopes.Oms,
                Scopes.LocalApi,
                Scopes.Directory
            }
        };

        /// <summary>
        /// Public code+PKCE client whose redirect URIs are two loopback forms on the same port and
        /// a custom scheme. The sliding refresh lifetime is 8640000 s (100 days), but the absolute
        /// limit is 2592000 s (30 days). Since the absolute value is the smaller, sliding renewal
        /// cannot carry a session past 30 days even when it is refreshed daily. Access tokens last
        /// 3600 s, and claims are rebuilt on refresh.
        /// </summary>
        public static readonly Client SAPSolManOpenIdClient = new Client
        {
                ClientId = WellKnownClientIds.TestManagerSAPSolManOpenId.ToString(),
                ClientName = "SapSolman.OpenId",
                AllowAccessTokensViaBrowser = false,
                AllowedGrantTypes = GrantTypes.Code,
                AllowOfflineAccess = true,
                AlwaysIncludeUserClaimsInIdToken = true,
                AlwaysSendClientClaims = false,
                RedirectUris =
                {
                    "http://127.0.0.1:44375",
                    "http://localhost:44375",
                    "uipath-sap-solman://signin"
                },
                RequireClientSecret = false,
                RequireConsent = false,
                RequirePkce = true,
                AccessTokenLifetime = (int)TimeSpan.FromHours(1).TotalSeconds,
                AbsoluteRefreshTokenLifetime = (int)TimeSpan.FromDays(30).TotalSeconds,
                SlidingRefreshTokenLifetime = (int)TimeSpan.FromDays(100).TotalSeconds,
                UpdateAccessTokenClaimsOnRefresh = true,
                RefreshTokenExpiration = TokenExpiration.Sliding,

                AllowedScopes = new List<string>
                {
                    IdentityServerConstants.StandardScopes.OpenId,
                    IdentityServerConstants.StandardScopes.Profile,
                    IdentityServerConstants.StandardScopes.Email,
                    Scopes.TestManager,
                    Scopes.TMTestExecutions,
                    Scopes.TMTestCasesRead
                }
            };


        /// <summary>
        /// Client-credentials client with 43200 s tokens, the publisher=testmanager client claim,
        /// and write scopes across several Orchestrator areas.
        /// </summary>
        public static readonly Client TestManagerS2SClient = new()
        {
            ClientId = WellKnownClientIds.TestManagerS2S.ToString(),
            ClientName = "TestManager.S2S",
            AccessTokenLifetime = (int)TimeSpan.FromHours(12).TotalSeconds,
            AllowedGrantTypes = GrantTypes.ClientCredentials,
            RequireConsent = false,
            Claims = new List<ClientClaim>
            {
                new ClientClaim("publisher", "testmanager")
            },
            AllowedScopes = new List<string>
            {
                IdentityServerConstants.LocalApi.ScopeName,
                Scopes.OrchestratorApiS2sAccess,
                Scopes.TenantAuthorizationFullAccess,
                Scopes.OrchestratorRobotExecutionWrite,
                Scopes.OrchestratorFoldersWrite,
                Scopes.OrchestratorJobsWrite,
                Scopes.OrchestratorMonitoringWrite,
                Scopes.OrchestratorTestSetExecutionsWrite,
                Scopes.OrchestratorTestSetsWrite,
                Scopes.OrchestratorUsersWrite,
                Scopes.OrchestratorSettingsWrite,
                Scopes.Oms,
                Scopes.Directory,
                Scopes.ManageLicense,
                Scopes.NotificationService
            }
        };

        /// <summary>
        /// AllowedScopes starts as a copy of TMScopes.All, and the initializer's three entries are
        /// then appended with Add. List&lt;string&gt; keeps duplicates, so a name already in
        /// TMScopes.All would appear twice.
        /// </summary>
        public static readonly Client TestManagerToolsS2SClient = new()
        {
            ClientId = WellKnownClientIds.TestManagerToolsS2S.ToString(),
            ClientName = "TestManager.Tools.S2S",
            AllowedGrantTypes = GrantTypes.ClientCredentials,
            RequireConsent = false,
            AllowedScopes = new List<string>(TMScopes.All)
            {
                IdentityServerConstants.LocalApi.ScopeName,
                Scopes.TestManager,
                Scopes.TenantAuthorizationFullAccess
            }
        };

        #endregion TestManager

        #region Serverless
        /// <summary>
        /// Client-credentials client with Orchestrator read and write scopes, the literal
        /// OR.Settings name, Hypervisor and both access-policy scopes.
        /// </summary>
        public static readonly Client ServerlessS2SClient = new Client
        {
            ClientId = WellKnownClientIds.ServerlessS2S.ToString(),
            ClientName = "Serverless.S2S",
            AllowedGrantTypes = GrantTypes.ClientCredentials,
            RequireConsent = false,

            AllowedScopes = new List<string>
            {
                IdentityServerConstants.LocalApi.ScopeName,
                Scopes.OrchestratorApiS2sAccess,
                Scopes.ManageLicense,
                "OR.Settings",
                Scopes.OrchestratorJobsWrite,
                Scopes.OrchestratorAdministrationRead,
                Scopes.OrchestratorMonitoringWrite,
                Scopes.Oms,
                Scopes.MoveService,
                Scopes.Hypervisor,
                Scopes.AccessPolicyManagementService,
                Scopes.AccessPolicyManagementServiceInternal
            }
        };

        /// <summary>
        /// Same copy-then-append pattern as TestManagerToolsS2SClient: the list is seeded from
        /// ScpScopes.All, and local API plus three Orchestrator scopes are added after it.
        /// </summary>
        public static readonly Client ServerlessCliS2SClient = new Client
        {
            ClientId = WellKnownClientIds.ServerlessCliS2S.ToString(),
            ClientName = "ServerlessCli.S2S",
            AllowedGrantTypes = GrantTypes.ClientCredentials,
            RequireConsent = false,

            AllowedScopes = new List<string>(ScpScopes.All)
            {
                IdentityServerConstants.LocalApi.ScopeName,
                Scopes.OrchestratorApiS2sAccess,
                Scopes.OrchestratorJobsWrite,
                Scopes.OrchestratorRobotExecutionWrite,
            }
        };

        /// <summary>
        /// Client-credentials client holding both S2S and user Orchestrator access. It also lists
        /// individual OR scopes and the literal SCP scope names.
        /// </summary>
        public static readonly Client ServerlessSystemTestsS2SClient = new Client
        {
            ClientId = WellKnownClientIds.ServerlessSystemTestsS2S.ToString(),
            ClientName = "ServerlessTests.S2S",
            AllowedGrantTypes = GrantTypes.ClientCredentials,
            RequireConsent = false,

            AllowedScopes = new List<string>
            {
                IdentityServerConstants.LocalApi.ScopeName,
                Scopes.TenantAuthorizationFullAccess,
                Scopes.OrchestratorApiS2sAccess,
                Scopes.OrchestratorApiUserAccess,
                Scopes.ManageLicense,
                Scopes.AccessPolicyManagementService,
                Scopes.AccessPolicyManagementServiceInternal,
                Scopes.Oms,
                Scopes.PartitionManagement,
                Scopes.PlatformManagement,

                // OR AND SCP scopes will remain here until the SDK is updated
                Scopes.ORJobs,
                "OR.Users",
                Scopes.ORQueues,
                Scopes.ORAdministrationWrite,
                Scopes.ORAssetsWrite,
                Scopes.ORSettingsWrite,
                Scopes.ORRobots,
                Scopes.ORMachinesWrite,
                Scopes.ORRobotExecutionWrite,
                Scopes.ORMonitoringWrite,
                Scopes.ORFolders,
                Scopes.ORLicense,
                "SCP.Jobs",
                "SCP.Machines",
                "SCP.Runtimes",
                "SCP.Vpn"
            }
        };
        #endregion

        #region StudioWeb
        /// <summary>
        /// Public code+PKCE browser client with 43200 s id and access tokens. Single-use refresh
        /// tokens slide over 100 days with no absolute cap. Its id is the one named by all three
        /// StudioWeb delegation clients above. SCP.Runtimes is a literal scope name.
        /// </summary>
        public static readonly Client StudioWeb = new Client
        {
            ClientId = WellKnownClientIds.StudioWeb.ToString(),
            ClientName = "StudioWeb.OpenId",
            AllowedGrantTypes = { GrantType.AuthorizationCode },
            RequirePkce = true,
            AllowAccessTokensViaBrowser = true,
            AccessTokenLifetime = (int)TimeSpan.FromHours(12).TotalSeconds,
            IdentityTokenLifetime = (int)TimeSpan.FromHours(12).TotalSeconds,
            RefreshTokenUsage = TokenUsage.OneTimeOnly,
            RefreshTokenExpiration = TokenExpiration.Sliding,
            SlidingRefreshTokenLifetime = (int)TimeSpan.FromDays(100).TotalSeconds,
            AbsoluteRefreshTokenLifetime = 0,
            AllowOfflineAccess = true,
            RequireClientSecret = false,
            AlwaysIncludeUserClaimsInIdToken = true,
            RequireConsent = false,
            AllowedScopes = new List<string>
            {
                IdentityServerConstants.StandardScopes.OpenId,
                IdentityServerConstants.StandardScopes.Profile,
                IdentityServerConstants.StandardScopes.Email,
                IdentityServerConstants.StandardScopes.OfflineAccess,
                Scopes.StudioWebBackend,
                Scopes.StudioWebTypeCacheService,
                Scopes.OrchestratorApiUserAccess,
                Scopes.DataServiceApiUserAccess,
                Scopes.ConnectionService,
                Scopes.ConnectionServiceUser,
                Scopes.DocumentUnderstanding,
                Scopes.LocalApi,
                "SCP.Runtimes"
            }
        };

        /// <summary>
        /// The scopes cross over: this client holds the StudioWebTypeCacheS2S scope, while the
        /// StudioWebTypeCacheS2S client below holds the StudioWebS2S scope. Each client id is
        /// paired with the other service's scope.
        /// </summary>
        public static readonly Client StudioWebS2S = new Client
        {
            ClientId = WellKnownClientIds.StudioWebS2S.ToString(),
            ClientName = "StudioWeb.S2S",
            AllowedGrantTypes = GrantTypes.ClientCredentials,
            RequireConsent = false,
            AllowedScopes = new List<string>
            {
                Scopes.StudioWebTypeCacheS2S,
                Scopes.AccessPolicyApim,
            }
        };

        /// <summary>
        /// Mirror of StudioWebS2S: it holds the StudioWebS2S scope and access-policy APIM.
        /// </summary>
        public static readonly Client StudioWebTypeCacheS2S = new Client
        {
            ClientId = WellKnownClientIds.StudioWebTypeCacheS2S.ToString(),
            ClientName = "StudioWebTypeCache.S2S",
            AllowedGrantTypes = GrantTypes.ClientCredentials,
            RequireConsent = false,
            AllowedScopes = new List<string>
            {
                Scopes.StudioWebS2S,
                Scopes.AccessPolicyApim,
            }
        };
        #endregion

        #region TaskCapture

        /// <summary>
        /// Public code+PKCE client. Single-use refresh tokens slide over 100 days with no absolute
        /// cap, and claims are rebuilt on each refresh.
        /// </summary>
        public static readonly Client TaskCaptureAppClient = new Client
        {
            ClientId = WellKnownClientIds.TaskCaptureAppId.ToString(),
            ClientName = "TaskCapture.App",
            RefreshTokenUsage = TokenUsage.OneTimeOnly,
            RefreshTokenExpiration = TokenExpiration.Sliding,
            SlidingRefreshTokenLifetime = (int)TimeSpan.FromDays(100).TotalSeconds,
            AbsoluteRefreshTokenLifetime = 0,
            UpdateAccessTokenClaimsOnRefresh = true,
            AlwaysIncludeUserClaimsInIdToken = true,
            RequireConsent = false,
            RequireClientSecret = false,
            AllowedGrantTypes = GrantTypes.Code,
            RequirePkce = true,
            AllowOfflineAccess = true,
            AllowedScopes = new List<string>
            {
                Scopes.OpenId,
                Scopes.Profile,
                Scopes.Email,
                Scopes.LocalApi,
                Scopes.Oms,
                Scopes.ManageLicense,
            }
        };
        #endregion TaskCapture

        #region Marketplace

        /// <summary>
        /// Client-credentials client with directory, location, licence, marketplace, notification,
        /// Orchestrator S2S and tenant scopes.
        /// </summary>
        public static readonly Client MarketplaceS2SClient = new Client()
        {
            ClientId = WellKnownClientIds.MarketplaceS2S.ToString(),
            ClientName = "Marketplace.S2S",
            AllowedGrantTypes = GrantTypes.ClientCredentials,
            RequireConsent = false,
            AllowedScopes = new List<string>
            {
                IdentityServerConstants.LocalApi.ScopeName,
                IdentityServerConstants.StandardScopes.OfflineAccess,
                Scopes.Directory,
                Scopes.Location,
                Scopes.ManageLicense,
                Scopes.Marketplace,
                Scopes.NotificationService,
                Scopes.OrchestratorApiS2sAccess,
                Scopes.Oms,
                Scopes.TenantAuthorizationFullAccess
            }
        };

        /// <summary>
        /// Implicit browser client with no lifetimes set here, so the library defaults govern its
        /// tokens.
        /// </summary>
        public static readonly Client MarketplaceAppClient = new Client()
        {
            ClientId = WellKnownClientIds.MarketplaceApp.ToString(),
            ClientName = "Marketplace.App",
            AllowedGrantTypes = GrantTypes.Implicit,
            AlwaysIncludeUserClaimsInIdToken = true,
            RequireConsent = false,
            RequirePkce = false,
            RequireClientSecret = false,
            AllowAccessTokensViaBrowser = true,
            AllowedScopes = new List<string>
            {
                IdentityServerConstants.LocalApi.ScopeName,
                IdentityServerConstants.StandardScopes.Email,
                IdentityServerConstants.StandardScopes.OpenId,
                IdentityServerConstants.StandardScopes.Profile,
                Scopes.Marketplace,
                Scopes.OrchestratorApiUserAccess
            }
        };

        #endregion Marketplace

        #region NotificationService
        /// <summary>
        /// Client-credentials client with the publisher=default client claim. Its tokens last
        /// FromMinutes(24 * 60) = 1440 min = 86400 s, the same day-long value other clients write
        /// as FromDays(1).
        /// </summary>
        public static readonly Client NotificationServiceS2SClient = new()
        {
            ClientId = WellKnownClientIds.NotificationServiceS2S.ToString(),
            ClientName = "NotificationService.S2S",
            AllowedGrantTypes = GrantTypes.ClientCredentials,
            RequireConsent = false,
            AccessTokenLifetime = (int)TimeSpan.FromMinutes(24 * 60).TotalSeconds,
            Claims = new List<ClientClaim>
            {
                new ClientClaim("publisher", "default")
            },
            AllowedScopes = new List<string>
            {
                IdentityServerConstants.LocalApi.ScopeName,
                Scopes.Oms,
                Scopes.OrchestratorApiS2sAccess,
                Scopes.NotificationService,
                Scopes.TenantAuthorizationFullAccess,
                Scopes.SettingsRead
            }
        };
        #endregion NotificationService

        #region NotificationService Orchestrator

        /// <summary>
        /// The claim value actions,orchestrator is one claim whose value contains a comma, not two
        /// claims. Tokens last 3600 s, and NotificationService is the only scope.
        /// </summary>
        public static readonly Client NotificationServiceOrchestratorS2SClient = new()
        {
            ClientId = WellKnownClientIds.NotificationServiceOrchestratorS2S.ToString(),
            ClientName = "NotificationServiceOrchestrator.S2S",
            AllowedGrantTypes = GrantTypes.ClientCredentials,
            RequireConsent = false,
            AccessTokenLifetime = (int)TimeSpan.FromMinutes(60).TotalSeconds,
            Claims = new List<ClientClaim>
            {
                new ClientClaim("publisher", "actions,orchestrator")
            },
            AllowedScopes = new List<string>()
            {
                Scopes.NotificationService
            }
        };

        /// <summary>
        /// Implicit browser client with 36000 s tokens and notification access.
        /// </summary>
        public static readonly Client NotificationServiceAppClient = new Client()
        {
            ClientId = WellKnownClientIds.NotificationServiceApp.ToString(),
            ClientName = "NotificationService.App",
            AllowedGrantTypes = GrantTypes.Implicit,
            AlwaysIncludeUserClaimsInIdToken = true,
            RequireConsent = false,
            RequirePkce = false,
            RequireClientSecret = false,
            AllowAccessTokensViaBrowser = true,
            IdentityTokenLifetime = (int)TimeSpan.FromHours(10).TotalSeconds,
            AccessTokenLifetime = (int)TimeSpan.FromHours(10).TotalSeconds,
            AllowedScopes = new List<string>
            {
                IdentityServerConstants.StandardScopes.OpenId,
                IdentityServerConstants.StandardScopes.Profile,
                IdentityServerConstants.StandardScopes.Email,
                Scopes.LocalApi,
                Scopes.NotificationService
            }
        };
        #endregion NotificationService Orchestrator

        #region CustomerPortal

        /// <summary>
        /// Public code+PKCE client with 43200 s tokens and single-use refresh tokens that slide
        /// over 100 days with no absolute cap.
        /// </summary>
        public static readonly Client CustomerPortalAppClient = new()
        {
            ClientId = WellKnownClientIds.CustomerPortalApp.ToString(),
            ClientName = "CustomerPortal.App",
            AllowedGrantTypes = { GrantType.AuthorizationCode },
            RequirePkce = true,
            AlwaysIncludeUserClaimsInIdToken = true,
            AllowAccessTokensViaBrowser = true,
            RequireConsent = false,
            RequireClientSecret = false,
            IdentityTokenLifetime = (int)TimeSpan.FromHours(12).TotalSeconds,
            AccessTokenLifetime = (int)TimeSpan.FromHours(12).TotalSeconds,
            RefreshTokenUsage = TokenUsage.OneTimeOnly,
            RefreshTokenExpiration = TokenExpiration.Sliding,
            SlidingRefreshTokenLifetime = (int)TimeSpan.FromDays(100).TotalSeconds,
            AbsoluteRefreshTokenLifetime = 0,
            AllowOfflineAccess = true,
            AllowedScopes = new List<string>
            {
                IdentityServerConstants.StandardScopes.OpenId,
                IdentityServerConstants.StandardScopes.Profile,
                IdentityServerConstants.StandardScopes.Email,
                IdentityServerConstants.StandardScopes.OfflineAccess,
                Scopes.LocalApi,
                Scopes.CustomerPortalApi
            }
        };

        #endregion CustomerPortal

        /// <summary>
        /// Client-credentials client with three SRS scopes alongside local API and OMS.
        /// </summary>
        public static readonly Client SearchRecommendationsServiceS2SClient = new Client
        {
            ClientId = WellKnownClientIds.SearchRecommendationsServiceS2S.ToString(),
            ClientName = "SearchRecommendationsService.S2S",
            AllowedGrantTypes = GrantTypes.ClientCredentials,
            RequireConsent = false,
            AllowedScopes = new List<string>
            {
                Scopes.LocalApi,
                Scopes.Oms,

                // SRS Scopes
                Scopes.SRSRecommendationsService,
                Scopes.SRSSearchService,
                Scopes.SRSPartitionManagement
            }
        };

        #region MessageBusServiceS2S

        /// <summary>
        /// Client-credentials client listing message-bus subscriber scopes: six as Scopes constants
        /// and three as literal names.
        /// </summary>
        public static readonly Client MessageBusServiceS2SClient = new()
        {
            ClientId = WellKnownClientIds.MessageBusServiceS2S.ToString(),
            ClientName = "MessageBusService.S2S",
            AllowedGrantTypes = GrantTypes.ClientCredentials,
            RequireConsent = false,
            AllowedScopes = new List<string>
            {
                IdentityServerConstants.LocalApi.ScopeName,
                Scopes.MoveService,
                Scopes.Oms,
                Scopes.MBSubscriberOrchestrator,
                Scopes.MBSubscriberDu,
                Scopes.MBSubscriberResourceCatalog,
                Scopes.MBSubscriberSyntheticCheck,
                Scopes.MBSubscriberServerless,
                "MB.Subscriber.AuthorizationService",
                "MB.Subscriber.AutomationSolutions",
                Scopes.MBSubscriberLicenseAccountant,
                "MB.OrganizationDiscovery"
            }
        };
        /// <summary>
        /// Its client id comes from MessageBusServiceSyntheticCheck. It may request MessageBus and
        /// the synthetic-check publisher scope, while MessageBusServiceS2SClient holds the matching
        /// synthetic-check subscriber scope.
        /// </summary>
        public static readonly Client MessageBusServiceTestClient = new()
        {
            ClientId = WellKnownClientIds.MessageBusServiceSyntheticCheck.ToString(),
            ClientName = "MessageBusService.Test",
            AllowedGrantTypes = GrantTypes.ClientCredentials,
            RequireConsent = false,
            AllowedScopes = new List<string>
            {
                Scopes.MessageBus,
                Scopes.MBPublisherSyntheticCheck
            }
        };
        #endregion

        #region Identity Worker

        /// <summary>
        /// Client-credentials client with two scopes: local API and MoveService.
        /// </summary>
        public static readonly Client IdentityWorkerClient = new()
        {
            ClientId = WellKnownClientIds.IdentityWorkerS2S.ToString(),
            ClientName = "IdentityWorker.S2S",
            AllowedGrantTypes = GrantTypes.ClientCredentials,
            RequireConsent = false,
            AllowedScopes = new List<string>
            {
                IdentityServerConstants.LocalApi.ScopeName,
                Scopes.MoveService
            }
        };

        #endregion Identity Worker

        #region ConnectorBuilder
        /// <summary>
        /// Same refresh policy as ConnectionServiceOpenIdClient: a reusable refresh handle, a
        /// 366-day sliding window (31622400 s) and no absolute cap. Tokens last 36000 s and codes
        /// 100 s.
        /// </summary>
        public static readonly Client ConnectorBuilderClient = new Client()
        {
            ClientId = WellKnownClientIds.ConnectorBuilderPKCE.ToString(),
            ClientName = "ConnectorBuilder.PKCE",
            AllowedGrantTypes = { GrantType.AuthorizationCode },
            AlwaysIncludeUserClaimsInIdToken = true,
            RequireConsent = false,
            AllowOfflineAccess = true,
            RequirePkce = true,
            AlwaysSendClientClaims = true,
            IdentityTokenLifetime = (int)TimeSpan.FromHours(10).TotalSeconds,
            AccessTokenLifetime = (int)TimeSpan.FromHours(10).TotalSeconds,
            AuthorizationCodeLifetime = 100,
            AbsoluteRefreshTokenLifetime = 0,
            SlidingRefreshTokenLifetime = (int)TimeSpan.FromDays(366).TotalSeconds,
            RefreshTokenExpiration = TokenExpiration.Sliding,
            RequireClientSecret = false,
            RefreshTokenUsage = TokenUsage.ReUse,
            AllowedScopes = new List<string>
            {
                IdentityServerConstants.StandardScopes.OpenId,
                IdentityServerConstants.StandardScopes.Profile,
                IdentityServerConstants.StandardScopes.Email,
                IdentityServerConstants.LocalApi.ScopeName,
                Scopes.ConnectionServiceUser,
                Scopes.OrchestratorApiUserAccess,
                Scopes.Oms,
                Scopes.Directory
            }
        };
        #endregion

        #region ReferenceTokenClient
        /// <summary>
        /// Issues reference access tokens: each token is an opaque handle kept in the server's
        /// grant store, and an API reads it by calling introspection. Tokens last 600 s.
        /// AllowedScopes joins four AllExtended scope sets with Concat, which keeps duplicates, and
        /// ToList turns them into one new list when the type is initialized.
        /// </summary>
        public static readonly Client ReferenceTokenClient = new Client
        {
            ClientId = WellKnownClientIds.ReferenceTokenClient.ToString(),
            ClientName = "ReferenceTokenClient",
            Description = "Reference Tokens Client",
            AllowedGrantTypes = GrantTypes.ClientCredentials,
            RequireClientSecret = true,
            RequirePkce = false,
            AccessTokenLifetime = (int)TimeSpan.FromMinutes(10).TotalSeconds,
            AllowedScopes = ORScopes.AllExtended.Concat(TMScopes.AllExtended).Concat(PMScopes.AllExtended).Concat(ScpScopes.AllExtended).ToList(),
            AccessTokenType = AccessTokenType.Reference,
            AllowOfflineAccess = false
        };
        #endregion

        #region AccessPolicyManagement
        /// <summary>
        /// Client-credentials client for local API, MoveService and both access-policy scopes.
        /// </summary>
        public static readonly Client AccessPolicyManagementS2SClient = new Client
        {
            ClientId = WellKnownClientIds.AccessPolicyManagement.ToString(),
            ClientName = "APMS.S2S",
            AllowedGrantTypes = GrantTypes.ClientCredentials,
            RequireConsent = false,
            AllowedScopes = new List<string>()
            {
                IdentityServerConstants.LocalApi.ScopeName,
                Scopes.MoveService,
                Scopes.AccessPolicyManagementServiceInternal,
                Scopes.AccessPolicyManagementService
            }
        };
        #endregion

        #region ResourceCatalogService
        /// <summary>
        /// Holds a single literal scope name, MB.Publisher.ResourceCatalog, and no local API scope.
        /// </summary>
        public static readonly Client ResourceCatalogServiceS2SClient = new Client
        {
            ClientId = WellKnownClientIds.ResourceCatalogServiceS2S.ToString(),
            ClientName = "ResourceCatalogService.S2S",
            AllowedGrantTypes = GrantTypes.ClientCredentials,
            RequireConsent = false,
            AllowedScopes = new List<string>
            {
                "MB.Publisher.ResourceCatalog"
            }
        };

        /// <summary>
        /// Public code+PKCE client: 300 s id tokens, 3600 s access tokens and 180 s codes.
        /// Single-use refresh tokens slide 7200 s within a 12000 s absolute limit. For example,
        /// refreshing every hour keeps the session alive only until the 12000 s cap, about 3 h 20
        /// min. Its id is named by ResourceCatalogOrchestratorDelegationClient.
        /// </summary>
        public static readonly Client ResourceCatalogOpenIdClient = new Client
        {
            ClientId = WellKnownClientIds.ResourceCatalogServiceOpenId.ToString(),
            ClientName = "ResourceCatalogService.OpenId",
            AllowedGrantTypes = { GrantType.AuthorizationCode },
            RequirePkce = true,
            AllowAccessTokensViaBrowser = true,
            RefreshTokenUsage = TokenUsage.OneTimeOnly,
            RefreshTokenExpiration = TokenExpiration.Sliding,
            SlidingRefreshTokenLifetime = (int)TimeSpan.FromHours(2).TotalSeconds,
            AbsoluteRefreshTokenLifetime = 12000,
            AllowOfflineAccess = true,
            RequireClientSecret = false,
            IdentityTokenLifetime = (int)TimeSpan.FromMinutes(5).TotalSeconds,
            AccessTokenLifetime = (int)TimeSpan.FromHours(1).TotalSeconds,
            AuthorizationCodeLifetime = (int)TimeSpan.FromMinutes(3).TotalSeconds,
            AlwaysIncludeUserClaimsInIdToken = true,
            RequireConsent = false,

            AllowedScopes = new List<string>
            {
                IdentityServerConstants.StandardScopes.OpenId,
                IdentityServerConstants.StandardScopes.Profile,
                IdentityServerConstants.StandardScopes.Email,
                IdentityServerConstants.StandardScopes.OfflineAccess,
                Scopes.LocalApi,
                // RCS Scopes
                Scopes.RCSFolderAuthorization,
                Scopes.RCSTagsManagement
            }
        };
        #endregion

        #region AutomationSolutions

        /// <summary>
        /// ClientId and ClientName use interpolated strings. ClientName's has no placeholders, so
        /// it is just the literal text.
        /// </summary>
        public static readonly Client AutomationSolutionsS2SClient = new()
        {
            ClientId = $"{WellKnownClientIds.AutomationSolutionsS2S}",
            ClientName = $"AutomationSolutions.S2S",
            AllowedGrantTypes = GrantTypes.ClientCredentials,
            RequireConsent = false,
            AllowedScopes = new List<string>
            {
                Scopes.LocalApi,
                Scopes.AORScope,
                Scopes.DataServiceAORScope,
                Scopes.KmsRead,
                Scopes.ORTasksScope
            }
        };

        /// <summary>
        /// Public code+PKCE client whose id is named by
        /// ResourceCatalogOrchestratorDelegationClient. Id tokens last 300 s and codes 180 s.
        /// Access-token and refresh lifetimes are not set, so library defaults apply.
        /// </summary>
        public static readonly Client AutomationSolutionsClient = new()
        {
            ClientId = $"{WellKnownClientIds.AutomationSolutions}",
            ClientName = $"AutomationSolutions",
            AllowedGrantTypes = { GrantType.AuthorizationCode },
            RequirePkce = true,
            AllowAccessTokensViaBrowser = true,
            RefreshTokenUsage = TokenUsage.OneTimeOnly,
            RefreshTokenExpiration = TokenExpiration.Sliding,
            AllowOfflineAccess = true,
            RequireClientSecret = false,
            IdentityTokenLifetime = (int)TimeSpan.FromMinutes(5).TotalSeconds,
            AuthorizationCodeLifetime = (int)TimeSpan.FromMinutes(3).TotalSeconds,
            AlwaysIncludeUserClaimsInIdToken = true,
            RequireConsent = false,

            AllowedScopes = new List<string>
            {
                IdentityServerConstants.StandardScopes.OpenId,
                IdentityServerConstants.StandardScopes.Profile,
                IdentityServerConstants.StandardScopes.Email,
                IdentityServerConstants.StandardScopes.OfflineAccess,
                Scopes.Tenant,
                Scopes.Oms,
                Scopes.DataServiceAORScope,
                Scopes.LocalApi,
                Scopes.Directory,
                Scopes.OrchestratorApiUserAccess,
                Scopes.AutomationSolutions,
                Scopes.RCSFolderAuthorization,
            }
        };

        /// <summary>
        /// Hybrid-flow client with PKCE off. RequireClientSecret is not set, so it keeps the
        /// library default, whereas the AutomationSolutions client above sets it to false. Id
        /// tokens last 300 s and codes 180 s.
        /// </summary>
        public static readonly Client AutomationSolutionsBEClient = new()
        {
            ClientId = $"{WellKnownClientIds.AutomationSolutionsBE}",
            ClientName = $"AutomationSolutions.BE",
            AllowedGrantTypes = GrantTypes.Hybrid,
            RequirePkce = false,

            AllowAccessTokensViaBrowser = true,
            RefreshTokenUsage = TokenUsage.OneTimeOnly,
            RefreshTokenExpiration = TokenExpiration.Sliding,
            AllowOfflineAccess = true,

            IdentityTokenLifetime = (int)TimeSpan.FromMinutes(5).TotalSeconds,
            AuthorizationCodeLifetime = (int)TimeSpan.FromMinutes(3).TotalSeconds,

            AlwaysIncludeUserClaimsInIdToken = true,
            RequireConsent = false,

            AllowedScopes = new List<string>
            {
                IdentityServerConstants.StandardScopes.OpenId,
                IdentityServerConstants.StandardScopes.Profile,
                IdentityServerConstants.StandardScopes.Email,
                IdentityServerConstants.StandardScopes.OfflineAccess,
                Scopes.Tenant,
                Scopes.LocalApi,
                Scopes.OrchestratorApiUserAccess,
                Scopes.DataServiceAORScope,
                Scopes.AutomationSolutionsInstall
            }
        };
        #endregion

        #region Embed
        /// <summary>
        /// Public code+PKCE client with only identity scopes plus offline_access. Tokens last 300 s
        /// and codes 100 s. Single-use sliding refresh tokens renew 1200 s at a time, up to 12000 s
        /// in total.
        /// </summary>
        public static readonly Client EmbedAppClient = new()
        {
            ClientId = WellKnownClientIds.EmbedApp.ToString(),
            ClientName = "Embed.App",
            AllowedGrantTypes = { GrantType.AuthorizationCode },
            AlwaysIncludeUserClaimsInIdToken = true,
            RequireConsent = false,
            AllowOfflineAccess = true,
            RequirePkce = true,
            IdentityTokenLifetime = 300,
            AccessTokenLifetime = 300,
            AuthorizationCodeLifetime = 100,
            AbsoluteRefreshTokenLifetime = 12000,
            SlidingRefreshTokenLifetime = 1200,

            RequireClientSecret = false,
            AllowAccessTokensViaBrowser = true,
            RefreshTokenUsage = TokenUsage.OneTimeOnly,
            RefreshTokenExpiration = TokenExpiration.Sliding,

            AllowedScopes = new List<string>
            {
                IdentityServerConstants.StandardScopes.OpenId,
                IdentityServerConstants.StandardScopes.Profile,
                IdentityServerConstants.StandardScopes.Email,
                IdentityServerConstants.StandardScopes.OfflineAccess
            }
        };
        #endregion Embed

        #region AuthZSample

        /// <summary>
        /// Public code client; RequirePkce is not set here, so the library default applies.
        /// FrontChannelLogoutSessionRequired = false leaves the session id out of front-channel
        /// logout calls.
        /// </summary>
        public static readonly Client AuthZSampleAppOpenIdClient = new Client
        {
            ClientId = WellKnownClientIds.AuthZSampleAppOpenId.ToString(),
            ClientName = "AuthZSampleApp.OpenId",
            AllowedGrantTypes = { GrantType.AuthorizationCode },
            AlwaysIncludeUserClaimsInIdToken = true,
            RequireConsent = false,
            RequireClientSecret = false,
            AllowAccessTokensViaBrowser = true,
            FrontChannelLogoutSessionRequired = false,
            AllowedScopes = new List<string>
            {
                IdentityServerConstants.StandardScopes.OpenId,
                IdentityServerConstants.StandardScopes.Profile,
                IdentityServerConstants.StandardScopes.Email,
                IdentityServerConstants.LocalApi.ScopeName,
                Scopes.AuthZEval
            }
        };
        /// <summary>
        /// AllowedScopes is assigned a string array. Arrays are fixed-size, so calling Add on this
        /// client's AllowedScopes throws NotSupportedException, unlike the clients backed by a
        /// List.
        /// </summary>
        public static readonly Client AuthZClient = new Client
        {
            ClientId = WellKnownClientIds.AuthZTenantSnapshotS2S.ToString(),
            ClientName = "AuthZTenantSnapshot.S2S",
            AllowedGrantTypes = GrantTypes.ClientCredentials,
            RequireConsent = false,
            AllowedScopes =
            new[]
            {
                Scopes.AuthZTenantSnapshot,
                Scopes.OrchestratorApiS2sAccess
            }
        };
        #endregion

        #region AtlasClients

        /// <summary>
        /// Client-credentials client with tenant, partition, licence, OMS, user-org mapping and
        /// location scopes.
        /// </summary>
        public static readonly Client AtlasS2SClient = new()
        {
            ClientId = WellKnownClientIds.AtlasS2S.ToString(),
            ClientName = "Atlas.S2S",
            AllowedGrantTypes = GrantTypes.ClientCredentials,
            RequireConsent = false,
            AllowedScopes = new List<string>
            {
                Scopes.LocalApi,
                Scopes.TenantAuthorizationFullAccess,
                Scopes.PartitionManagement,
                Scopes.ManageLicense,
                Scopes.Oms,
                Scopes.UserOrgsMapping,
                Scopes.Location
            }
        };
        #endregion AtlasClients

        #region MSPowerAutomate

        /// <summary>
        /// Allows both the code grant and client credentials on one id, with PKCE off and
        /// RequireClientSecret left at its default. Refresh tokens slide over 15 days (1296000 s),
        /// and the absolute limit is also 1296000 s, so sliding cannot extend a session past 15
        /// days. OR.Execution.Read, OR.Folders.Read and OR.Jobs.Write are literal scope names.
        /// </summary>
        public static readonly Client MSPowerAutomateApp = new()
        {
            ClientId = WellKnownClientIds.MSPowerAutomateApp.ToString(),
            ClientName = "MSPowerAutomate.App",
            AllowedGrantTypes =
            {
                GrantType.AuthorizationCode,
                GrantType.ClientCredentials
            },
            AlwaysIncludeUserClaimsInIdToken = true,
            AllowOfflineAccess = true,
            RequirePkce = false,
            AlwaysSendClientClaims = true,
            AbsoluteRefreshTokenLifetime = (int)TimeSpan.FromDays(15).TotalSeconds,
            SlidingRefreshTokenLifetime = (int)TimeSpan.FromDays(15).TotalSeconds,
            RefreshTokenExpiration = TokenExpiration.Sliding,
            AllowedScopes = new List<string>
            {
                IdentityServerConstants.StandardScopes.OpenId,
                IdentityServerConstants.StandardScopes.Profile,
                IdentityServerConstants.StandardScopes.Email,
                Scopes.Tenant,
                Scopes.Oms,
                Scopes.LocalApi,
                "OR.Execution.Read",
                "OR.Folders.Read",
                "OR.Jobs.Write",
                Scopes.ORQueues,
            }
        };
        #endregion MSPowerAutomate

        #region Reinfer
        /// <summary>
        /// Public code client whose scopes are a fixed-size array. AbsoluteRefreshTokenLifetime 0
        /// with sliding expiration removes the overall cap, leaving the default sliding window as
        /// the only limit. RequirePkce is not set, so its default holds.
        /// </summary>
        public static readonly Client ReinferOpenIdClient = new()
        {
            ClientId = WellKnownClientIds.ReinferOpenId.ToString(),
            ClientName = "Reinfer.OpenId",
            AllowedGrantTypes =
            {
                GrantType.AuthorizationCode
            },
            AlwaysIncludeUserClaimsInIdToken = true,
            AlwaysSendClientClaims = true,
            RefreshTokenExpiration = TokenExpiration.Sliding,
            AbsoluteRefreshTokenLifetime = 0,
            RequireClientSecret = false,
            FrontChannelLogoutSessionRequired = false,
            AllowOfflineAccess = true,
            AllowAccessTokensViaBrowser = true,
            AllowedScopes = new[]
            {
                IdentityServerConstants.StandardScopes.OpenId,
                IdentityServerConstants.StandardScopes.Profile,
                IdentityServerConstants.StandardScopes.Email,
                IdentityServerConstants.StandardScopes.OfflineAccess,
                Scopes.LocalApi,
                Scopes.Tenant
            }
        };

        /// <summary>
        /// Client-credentials client with the publisher=reinfer client claim and a fixed-size array
        /// of three scopes. RequireConsent is not set, which has no effect for a grant with no
        /// user.
        /// </summary>
        public static readonly Client ReinferS2SClient = new()
        {
            ClientId = WellKnownClientIds.ReinferS2S.ToString(),
            ClientName = "Reinfer.S2S",
            AllowedGrantTypes = GrantTypes.ClientCredentials,
            Claims = new List<ClientClaim>
            {
                new ClientClaim("publisher", "reinfer")
            },
            AllowedScopes = new[]
            {
                Scopes.LocalApi,
                Scopes.Oms,
                Scopes.ManageLicense
            }
        };
        #endregion Reinfer

        #region IntegrationService
        /// <summary>
        /// Confidential client allowing both the delegation grant and client credentials. Its
        /// delegation property names the RobotS2S id. Access tokens last 3600 s, and its scopes are
        /// a fixed-size array.
        /// </summary>
        public static readonly Client IntegrationServiceExtensionClient = new()
        {
            ClientId = WellKnownClientIds.IntegrationServiceExtension.ToString(),
            ClientName = "IntegrationService.Extension",
            AllowedGrantTypes =
            {
                GrantTypesExtensions.AccessTokenDelegation,
                GrantType.ClientCredentials
            },
            AlwaysIncludeUserClaimsInIdToken = true,
            AccessTokenLifetime = (int)TimeSpan.FromHours(1).TotalSeconds,
            RequireConsent = false,
            AllowOfflineAccess = true,
            RequirePkce = false,
            RequireClientSecret = true,
            Properties = new Dictionary<string, string>
            {
                { Clients.DelegationClientId, WellKnownClientIds.RobotS2S.ToString() }
            },
            AllowedScopes = new[]
            {
                Scopes.ConnectionService,
                Scopes.OrchestratorApiUserAccess,
                Scopes.LocalApi
            }
        };

        /// <summary>
        /// AllowedScopes = { ... } and AllowedGrantTypes = { ... } add into the collections the
        /// Client constructor already created instead of replacing them. The result is one scope
        /// and one grant.
        /// </summary>
        public static readonly Client IntegrationServiceLicensingS2SClient = new()
        {
            ClientId = WellKnownClientIds.IntegrationServiceLicensingS2S.ToString(),
            ClientName = "IntegrationServiceLicensing.S2S",
            AccessTokenLifetime = (int)TimeSpan.FromHours(1).TotalSeconds,
            AllowOfflineAccess = true,
            AllowedScopes = { Scopes.ManageLicense },
            AllowedGrantTypes =
            {
                GrantType.ClientCredentials
            },
            AlwaysIncludeUserClaimsInIdToken = true,
            RequireConsent = false,
            RequirePkce = false
        };

        #endregion IntegrationService

        #region Test clients

        #region End to End Test client

        /// <summary>
        /// Password-grant client: user credentials go directly to the token endpoint.
        /// AllowOfflineAccess lets a request that asks for offline_access also receive a refresh
        /// token. Its scopes are local API and the two reference-token scopes.
        /// </summary>
        public static readonly Client EndtoEndTestsROPCClient = new()
        {
            ClientId = WellKnownClientIds.EndtoEndTestsROPCClient.ToString(),
            ClientName = "Resource Owner Password Client EndToEndTests",
            AllowedGrantTypes = GrantTypes.ResourceOwnerPassword,
            AllowOfflineAccess = true,
            AlwaysIncludeUserClaimsInIdToken = true,
            RequireConsent = false,
            RequirePkce = false,

            AllowedScopes = new List<string>()
            {
                Scopes.LocalApi,
                Scopes.ReferenceTokenExchange,
                Scopes.ReferenceToken
            }
        };

        /// <summary>
        /// Password-grant client limited to local API and TestManager, with AllowOfflineAccess left
        /// at its default.
        /// </summary>
        public static readonly Client TestManagerROPCClient = new Client
        {
            ClientId = WellKnownClientIds.TestManagerROPCClient.ToString(),
            ClientName = "Resource Owner Password Client Testmanager API tests",
            AllowedGrantTypes = GrantTypes.ResourceOwnerPassword,
            AlwaysIncludeUserClaimsInIdToken = true,
            RequireConsent = false,
            RequirePkce = false,

            AllowedScopes = new List<string>()
            {
                Scopes.LocalApi,
                Scopes.TestManager
            }
        };
        #endregion

        #endregion Test clients

        /// <summary>
        /// Each read builds a new lazy query. GetFields() with no binding flags returns the public
        /// fields, the Where keeps those declared exactly as Client, and GetValue(null) reads each
        /// static value. The same Client instances come back every time, so mutating one changes it
        /// for every later caller. Field order from GetFields is not guaranteed, so callers should
        /// not rely on it. Private fields such as FirstPartyServiceTestClient and fields of any
        /// other type are skipped. The trailing ! only silences the nullable warning.
        /// </summary>
        public static IEnumerable<Client> AllClients =>
            typeof(FirstPartyClients).GetFields().
                Where(f => f.FieldType == typeof(Client)).
                Select(f => (Client) f.GetValue(null))!;
    }
}
