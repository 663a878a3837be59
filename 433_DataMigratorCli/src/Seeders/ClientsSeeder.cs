/*
 * Seeds an IdentityServer configuration database with the identity resources, API resources and
 * OAuth clients that Orchestrator and its robots and mobile app rely on. SeedClientsAsync builds a
 * client configuration from the public URI and the local machine's URIs, then seeds in a fixed
 * order: identity resources, API resources, then clients. All additions go through one shared
 * DbContext and are written by a single SaveChangesAsync at the end. Seeding only adds: a record
 * that already exists is kept, and for some clients only its missing redirect URIs, post-logout
 * URIs and scopes are appended. The returned configuration keeps settings only for the clients
 * created in this run; entries for clients that already existed are set to null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using UiPath.IdentityServer.Common;
using UiPath.IdentityServer.Infrastructure.Data;
using DataMigrator.Cli.Utils;
using IdentityServer4.EntityFramework.Entities;
using IdentityServer4.EntityFramework.StandIn;
using IdentityServer4.Models;
using Microsoft.EntityFrameworkCore;
using Serilog;
using Client = IdentityServer4.Models.Client;
using ClientEntity = IdentityServer4.EntityFramework.Entities.Client;
using Secret = IdentityServer4.Models.Secret;
using IdentityResource = IdentityServer4.EntityFramework.Entities.IdentityResource;

namespace DataMigrator.Cli.Seeders
{
    /// <summary>
    /// Holds the Orchestrator endpoint settings and the configuration DbContext for one seeding
    /// run; every seeding step adds to that same context.
    /// </summary>
    public class ClientsSeeder
    {
        /// <summary>
        /// Host name used for the first two local URIs, which are always attempted even when the
        /// machine name cannot be read.
        /// </summary>
        private const string LocalHost = "localhost";

        /// <summary>
        /// Passed unchanged to OrchestratorClientsConfigFactory.Create together with the local
        /// machine URIs.
        /// </summary>
        private readonly string _orchestratorPublicUri;
        /// <summary>
        /// Port used for every http local URI: localhost, the machine name and its DNS host name.
        /// </summary>
        private readonly int _orchestratorHttpPort;
        /// <summary>
        /// Port used for every https local URI, paired with each http one.
        /// </summary>
        private readonly int _orchestratorHttpsPort;
        /// <summary>
        /// Shared by all seeding steps; nothing is written until SeedClientsAsync calls
        /// SaveChangesAsync.
        /// </summary>
        private readonly IdentityServerConfigurationDbContext _dbContext;
        private readonly ILogger _logger;

        public ClientsSeeder(
            string orchestratorPublicUri, 
            int orchestratorHttpPort, 
            int orchestratorHttpsPort, 
            IdentityServerConfigurationDbContext dbContext,
            ILogger logger)
        {
            _orchestratorPublicUri = orchestratorPublicUri;
            _orchestratorHttpPort = orchestratorHttpPort;
            _orchestratorHttpsPort = orchestratorHttpsPort;
            _dbContext = dbContext;
            _logger = logger;
        }

        /// <summary>
        /// Entry point for a run. The step order matters: the client config must exist before
        /// SeedIdentityClientsAsync, which sets to null its entries for clients already in the
        /// database. If any step throws, the error is logged and rethrown and SaveChangesAsync is
        /// never reached, so none of this run's additions are written.
        /// </summary>
        public async Task<OrchestratorClientsConfig> SeedClientsAsync()
        {
            _logger.Information("Starting identity service clients seed.");

            try
            {
                var config = OrchestratorClientsConfigFactory.Create(_orchestratorPublicUri,
                    GetLocalMachineUris(_orchestratorHttpPort,
                        _orchestratorHttpsPort));
                await SeedIdentityResourcesAsync();
                await SeedApiResourcesAsync();
                await SeedIdentityClientsAsync(config);

                // The only save in the run: every resource and client added above, plus every URI
                // and scope appended to existing clients, is persisted here together.
                await _dbContext.SaveChangesAsync();
                _logger.Information("Finished identity service clients seed.");
                return config;
            }
            catch (Exception e)
            {
                _logger.Error(e, "An error occurred  while seeding the identity server clients");
                throw;
            }            
        }

        private IEnumerable<string> GetLocalMachineUris(int localHttpPort, int localHttpsPort)
        {
            var allUris = new List<string>();

            var uri = GetUri(Uri.UriSchemeHttp, LocalHost, localHttpPort);
            if (!string.IsNullOrEmpty(uri))
            {
                allUris.Add(uri);
            }

            uri = GetUri(Uri.UriSchemeHttps, LocalHost, localHttpsPort);
            if (!string.IsNullOrEmpty(uri))
            {
                allUris.Add(uri);
            }

            var host = GetLocalMachineHostName();
            // Without a machine name there is also nothing to resolve through DNS, so only the
            // localhost URIs are returned.
            if (string.IsNullOrEmpty(host))
            {
                return allUris;
            }

            uri = GetUri(Uri.UriSchemeHttp, host, localHttpPort);
            if (!string.IsNullOrEmpty(uri))
            {
                allUris.Add(uri);
            }

            uri = GetUri(Uri.UriSchemeHttps, host, localHttpsPort);
            if (!string.IsNullOrEmpty(uri))
            {
                allUris.Add(uri);
            }

            var domain = GetLocalMachineDomainName(host);
            // The DNS host name is skipped when it matches the machine name ignoring case, so the
            // same http/https pair is not listed twice.
            if (string.IsNullOrEmpty(domain) || string.Equals(host, domain, StringComparison.OrdinalIgnoreCase))
            {
                return allUris;
            }

            uri = GetUri(Uri.UriSchemeHttp, domain, localHttpPort);
            if (!string.IsNullOrEmpty(uri))
            {
                allUris.Add(uri);
            }

            uri = GetUri(Uri.UriSchemeHttps, domain, localHttpsPort);
            if (!string.IsNullOrEmpty(uri))
            {
                allUris.Add(uri);
            }

            return allUris;
        }

        /// <summary>
        /// Returns null instead of throwing, which makes GetLocalMachineUris stop after the
        /// localhost URIs.
        /// </summary>
        private string GetLocalMachineHostName()
        {
            try
            {
                return Environment.MachineName;
            }
            catch (Exception e)
            {
                _logger.Warning(e, "Unable to retrieve the machine host name");
            }

            return null;
        }

        /// <summary>
        /// Resolves the host through DNS and returns the HostName of the resulting entry, which may
        /// be a fully qualified name. A lookup failure is logged as a warning and gives null, so
        /// the run goes on with fewer URIs.
        /// </summary>
        private string GetLocalMachineDomainName(string hostName)
        {
            if (string.IsNullOrEmpty(hostName))
            {
                return null;
            }
            try
            {
                return Dns.GetHostEntry(hostName).HostName;
            }
            catch (Exception e)
            {
                _logger.Warning(e, "Unable to retrieve the machine domain name");
            }

            return null;
        }

        /// <summary>
        /// Builds the absolute URI, which ends in a trailing slash; a default port such as 80 for
        /// http is left out of the text. A port outside the valid range or a bad host makes
        /// UriBuilder throw; that is logged and null is returned, and callers then skip the entry.
        /// </summary>
        private string GetUri(string scheme, string host, int port)
        {
            try
            {
                var uri = new UriBuilder(scheme, host, port);
                return uri.Uri.AbsoluteUri;
            }
            catch (Exception e)
            {
                _logger.Warning(e, $"Failed to build {scheme}://{host}:{port} Uri");
            }
            
            return null;
        }

        /// <summary>
        /// Adds each API resource whose name is not yet in the database. The check queries the
        /// database, so entities added earlier in this run and not yet saved are not seen by it.
        /// </summary>
        private async Task SeedApiResourcesAsync()
        {
            foreach (var resource in IdentityServerResources.GetApiResources())
            {
                if (await _dbContext.ApiResources.FirstOrDefaultAsync(res => res.Name == resource.Name) == null)
                {
                    await _dbContext.ApiResources.AddAsync(resource.ToEntity());
                }
            }              
        }

        /// <summary>
        /// Same rule as for API resources: match by Name and add only when absent; an existing
        /// record is left as it is.
        /// </summary>
        private async Task SeedIdentityResourcesAsync()
        {
            foreach (var resource in IdentityServerResources.GetIdentityResources())
            {
                if (await _dbContext.IdentityResources.FirstOrDefaultAsync(res => res.Name == resource.Name) == null)
                {
                    await _dbContext.IdentityResources.AddAsync(resource.ToEntity());
                }
            }
        }

        /// <summary>
        /// Handles each client in turn. Clients described by the config are matched by ClientName,
        /// and the fixed robot, mobile and ROPC clients are matched by their well-known ClientId.
        /// An existing master, S2S or ROPC client is left untouched and its config entry is set to
        /// null. An existing Orchestrator OpenId client or robot client instead gets any missing
        /// redirect URIs and scopes appended.
        /// </summary>
        private async Task SeedIdentityClientsAsync(OrchestratorClientsConfig config)
        {
            if (!await _dbContext.Clients.AnyAsync(cl => cl.ClientName == config.MasterClient.ClientName))
            {
                var masterClient = GenerateMasterClient(config.MasterClient);
                await _dbContext.Clients.AddAsync(masterClient.ToEntity());
            }
            else
            {
                // Setting this to null tells the caller that no new master client, and so no new
                // secret, was created in this run.
                config.MasterClient = null;
            }

            // Built before the existence check because the same model is needed either to insert a
            // new client or to supply the URIs and scopes merged into the existing one.
            var orchestratorOpenIdClient = GenerateOrchestratorOpenIdConnectClient(config.OrchestratorPKCEOpenIdClient);
            if (!await _dbContext.Clients.AnyAsync(cl => cl.ClientName == config.OrchestratorPKCEOpenIdClient.ClientName))
            {
                await _dbContext.Clients.AddAsync(orchestratorOpenIdClient.ToEntity());
            }
            else
            {
                config.OrchestratorPKCEOpenIdClient = null;
                // Matched by ClientName (findById false), the same key used for the existence
                // check above.
                await UpsertClientRedirectUrisAndScopes(orchestratorOpenIdClient, false);
            }

            if (!await _dbContext.Clients.AnyAsync(cl => cl.ClientName == config.OrchestratorS2SClient.ClientName))
            {
                var orchestratorS2sClient = GenerateOrchestratorS2sClient(config.OrchestratorS2SClient);
                await _dbContext.Clients.AddAsync(orchestratorS2sClient.ToEntity());
            }
            else
            {
                // This null matters later: GetSecretsForOrchestratorRopc reads it as the sign that
                // an S2S client already exists and reuses that client's stored secrets. So the S2S
                // step must run before the ROPC step.
                config.OrchestratorS2SClient = null;
            }

            var robotS2SClient = GenerateRobotS2SClient();
            if (!await _dbContext.Clients.AnyAsync(cl => cl.ClientId == IdentityServerResources.WellKnownClientIds.RobotS2S.ToString()))
            {
                await _dbContext.Clients.AddAsync(robotS2SClient.ToEntity());
            }
            else
            {
                await UpsertClientRedirectUrisAndScopes(robotS2SClient, true);
            }

            var robotOpenIdClient = GenerateRobotOpenIdClient();
            if (!await _dbContext.Clients.AnyAsync(cl => cl.ClientId == IdentityServerResources.WellKnownClientIds.RobotOpenId.ToString()))
            {
                await _dbContext.Clients.AddAsync(robotOpenIdClient.ToEntity());
            }
            else
            {
                await UpsertClientRedirectUrisAndScopes(robotOpenIdClient, true);
            }

            // An existing mobile client is not updated, and it has no entry in the returned
            // config.
            if (!await _dbContext.Clients.AnyAsync(cl => cl.ClientId == IdentityServerResources.WellKnownClientIds.MobileOpenId.ToString()))
            {
                var mobileOpenIdClient = GenerateMobileOpenIdClient();
                await _dbContext.Clients.AddAsync(mobileOpenIdClient.ToEntity());
            }

            if (!await _dbContext.Clients.AnyAsync(cl => cl.ClientId == IdentityServerResources.WellKnownClientIds.OrchestratorRopc.ToString()))
            {
                var orchestratorRopcClient =
                    GenerateOrchestratorRopClient(await GetSecretsForOrchestratorRopc(config));
                await _dbContext.Clients.AddAsync(orchestratorRopcClient.ToEntity());
            }
            else
            {
                config.OrchestratorRopcClient = null;
            }
        }

        /// <summary>
        /// The plain-text secret from the config is stored only as its SHA-256 hash.
        /// Client-credentials grant, with the local API scope plus two named scopes.
        /// </summary>
        private static Client GenerateOrchestratorS2sClient(ClientModel client)
        {
            return new Client
            {
                ClientId = client.ClientId,
                ClientName = client.ClientName,
                ClientSecrets = {new Secret(client.ClientSecret.Sha256())},
                AllowedGrantTypes = GrantTypes.ClientCredentials,
                RequireConsent = false,
                AllowedScopes = new List<string>
                {
                    IdentityServer4.IdentityServerConstants.LocalApi.ScopeName,
                    "TenantAuthorizationFullAccess",
                    "SettingsProvider"
                }
            };
        }

        /// <summary>
        /// Same pattern as the S2S client, but its only scope besides the local API scope is the
        /// client-management scope.
        /// </summary>
        private static Client GenerateMasterClient(ClientModel client)
        {
            return new Client
            {
                ClientId = client.ClientId,
                ClientName = client.ClientName,
                ClientSecrets = { new Secret(client.ClientSecret.Sha256()) },
                AllowedGrantTypes = GrantTypes.ClientCredentials,
                RequireConsent = false,
                AllowedScopes = new List<string>
                {
                    IdentityServer4.IdentityServerConstants.LocalApi.ScopeName,
                    "IdentityServerClientManagement"
                }
            };
        }

        /// <summary>
        /// Merges the configured redirect URI with the local ones into a set that ignores case, so
        /// entries differing only in case collapse into one. A null configured URI or a null local
        /// list adds nothing, because nulls are removed afterwards.
        /// </summary>
        internal static Client GenerateOrchestratorOpenIdConnectClient(ClientModel client)
        {
            var redirectUris = new HashSet<string>(StringComparer.OrdinalIgnoreCase) {client.RedirectUri};
            redirectUris.UnionWith(client.LocalRedirectUris ?? Enumerable.Empty<string>());
            redirectUris.RemoveWhere(s => s == null);

            var postLogoutRedirectUris = new HashSet<string>(StringComparer.OrdinalIgnoreCase) {client.PostLogoutUri};
            // For each post-logout base URI, an account login page is also allowed: a base
            // "<base>/" gives "<base>/account/login" with a single slash, because trailing slashes
            // are trimmed first.
            if (client.PostLogoutUri != null)
            {
                postLogoutRedirectUris.Add($"{client.PostLogoutUri.TrimEnd('/')}/account/login");
            }

            postLogoutRedirectUris.UnionWith(client.LocalPostLogoutUris ?? Enumerable.Empty<string>());
            postLogoutRedirectUris.RemoveWhere(s => s == null);

            return new Client
            {
                ClientId = client.ClientId,
                ClientName = client.ClientName,
                ClientSecrets = { new Secret(client.ClientSecret.Sha256()) },
                AllowedGrantTypes = GrantTypes.Hybrid,
                FrontChannelLogoutUri = client.FrontChannelLogoutUri,
                RedirectUris = redirectUris,
                PostLogoutRedirectUris = postLogoutRedirectUris,
                AlwaysIncludeUserClaimsInIdToken = true,
                RequireConsent = false,
                Properties = new Dictionary<string, string>
                {
                    {"SupportsWindowsGroups", bool.TrueString}
                },
                AllowedScopes = new List<string>
                {
                    IdentityServer4.IdentityServerConstants.StandardScopes.OpenId,
                    IdentityServer4.IdentityServerConstants.StandardScopes.Profile,
                    IdentityServer4.IdentityServerConstants.StandardScopes.Email,
                    "tenant"
                }
            };
        }

        /// <summary>
        /// Has no client secret, so it is matched by its well-known ClientId, not by a config
        /// entry. When the client already exists, this model is only used to append any missing
        /// scopes.
        /// </summary>
        public static Client GenerateRobotS2SClient()
        {
            return new Client
            {
                ClientId = IdentityServerResources.WellKnownClientIds.RobotS2S.ToString(),
                ClientName = "Robot.S2S",
                AllowedGrantTypes = GrantTypes.ClientCredentials,
                RequireConsent = false,
                AllowedScopes = new List<string>
                {
                    "Robot",
                    "AiFabric",
                    "Orchestrator",
                    "DataService"
                }
            };
        }
        /// <summary>
        /// Public code-flow client that requires PKCE and no secret. Access tokens last 7200
        /// seconds. Refresh tokens are single-use and slide by 8,640,000 seconds (100 days) on each
        /// refresh.
        /// </summary>
        internal static Client GenerateRobotOpenIdClient()
        {
            var robotClient = new Client
            {
                ClientId = IdentityServerResources.WellKnownClientIds.RobotOpenId.ToString(),
                ClientName = "Robot.OpenId",
                AccessTokenLifetime = (int)TimeSpan.FromHours(2).TotalSeconds,
                AllowedGrantTypes = GrantTypes.Code,

                // sliding expiration 100 days
                RefreshTokenUsage = TokenUsage.OneTimeOnly,
                RefreshTokenExpiration = TokenExpiration.Sliding,
                SlidingRefreshTokenLifetime = (int)TimeSpan.FromDays(100).TotalSeconds,
                AbsoluteRefreshTokenLifetime = 0, // unlimited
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
                    IdentityServer4.IdentityServerConstants.StandardScopes.OpenId,
                    IdentityServer4.IdentityServerConstants.StandardScopes.Profile,
                    IdentityServer4.IdentityServerConstants.StandardScopes.Email,
                    "OrchestratorApiUserAccess",
                    "AiFabric",
                    "DataService",                   
                }
            };

            return robotClient;
        }
        /// <summary>
        /// Public PKCE code-flow client for the mobile app. It is inserted only when absent and
        /// never updated afterwards.
        /// </summary>
        private static Client GenerateMobileOpenIdClient()
        {
            var robotClient = new Client
            {
                ClientId = IdentityServerResources.WellKnownClientIds.MobileOpenId.ToString(),
                ClientName = "Orchestrator.Mobile.OpenId",
                RequireClientSecret = false,
                RequireConsent = false,
                AlwaysIncludeUserClaimsInIdToken = true,                
                PostLogoutRedirectUris =
                {
                    "com.uipath.orchestrator.mobile:/oauthredirect",
                    "com.uipath.orchestrator.mobile://oauthredirect"
                },
                RedirectUris =
                {
                    "com.uipath.orchestrator.mobile:/oauthredirect",
                    "com.uipath.orchestrator.mobile:/oauthredirect?client_triggered_redirect=true",
                    "com.uipath.orchestrator.mobile://oauthredirect?client_triggered_redirect=true"
                },
                AllowedGrantTypes = GrantTypes.Code,
                RequirePkce = true,
                AllowOfflineAccess = true,
                AllowedScopes = new List<string>
                {
                    IdentityServer4.IdentityServerConstants.StandardScopes.OpenId,
                    IdentityServer4.IdentityServerConstants.StandardScopes.Profile,
                    IdentityServer4.IdentityServerConstants.StandardScopes.Email,
                    IdentityServer4.IdentityServerConstants.StandardScopes.OfflineAccess,
                    "OrchestratorApiUserAccess",
                    "tenant"
                }
            };

            return robotClient;
        }

        /// <summary>
        /// Receives secrets that are already hashed, so each is wrapped as it is and not hashed
        /// again. Hashing here would break the existing S2S hashes copied by
        /// GetSecretsForOrchestratorRopc.
        /// </summary>
        private static Client GenerateOrchestratorRopClient(IEnumerable<string> hashedSecrets)
        {
            var secrets = hashedSecrets.Select(s => new Secret(s)).ToList();

            var client = new Client
            {
                ClientId = IdentityServerResources.WellKnownClientIds.OrchestratorRopc.ToString(),
                ClientName = "Orchestrator.Ropc",
                AllowedGrantTypes = GrantTypes.ResourceOwnerPassword,
                AccessTokenType = AccessTokenType.Jwt,
                ClientSecrets = secrets
            };

            client.AllowedScopes.Add(IdentityServer4.IdentityServerConstants.StandardScopes.OpenId);
            client.AllowedScopes.Add(IdentityServer4.IdentityServerConstants.StandardScopes.Profile);
            client.AllowedScopes.Add(IdentityServer4.IdentityServerConstants.StandardScopes.Email);
            client.AllowedScopes.Add(IdentityServer4.IdentityServerConstants.StandardScopes.OfflineAccess);
            client.AllowedScopes.Add("tenant");
            client.AllowedScopes.Add("OrchestratorApiUserAccess");

            return client;
        }

        /// <summary>
        /// Hashes the ROPC secret from the config. If the S2S client already existed, shown by its
        /// config entry being null, the stored S2S secret hashes are returned with the new hash
        /// added at the end. Otherwise only the new hash is returned.
        /// </summary>
        private async Task<IEnumerable<string>> GetSecretsForOrchestratorRopc(OrchestratorClientsConfig config)
        {
            var hashedSecret = config.OrchestratorRopcClient.ClientSecret.Sha256();

            switch (config.OrchestratorS2SClient)
            {
                case null:
                    // This looks up the S2S client by the fixed name "Orchestrator.S2S", not by
                    // the name in the config.
                    var existingS2sClient = await _dbContext.Clients
                        .Include(s => s.ClientSecrets)
                        .Where(cl => cl.ClientName == "Orchestrator.S2S")
                        .FirstOrDefaultAsync();

                    var secrets = existingS2sClient?.ClientSecrets?.Select(s => s.Value).ToList();

                    // Covers a missing S2S client as well as one with no secrets loaded, so the
                    // ROPC client still gets its own secret.
                    if (secrets == null)
                    {
                        secrets = new List<string>();
                    }

                    secrets.Add(hashedSecret);
                    return secrets;
                default:
                    return new[] {hashedSecret};
            }            
        }
        /// <summary>
        /// Loads the stored client with its redirect URIs, post-logout URIs and scopes. These
        /// collections must be included, or the merge below would compare against empty lists.
        /// findById picks whether the match uses ClientId or ClientName. Nothing is removed; items
        /// are only appended, and they are saved by the final SaveChangesAsync.
        /// </summary>
        private async Task<bool> UpsertClientRedirectUrisAndScopes(Client client, bool findById)
        {
            _logger.Information("Starting upsert for RedirectUris and Scopes for client {clientName}", client.ClientName);
            var existingClient = await _dbContext.Clients
                                                 .Include(s => s.RedirectUris)
                                                 .Include(s => s.PostLogoutRedirectUris)
                                                 .Include(s => s.AllowedScopes)
                                                 .Where(x => findById ? x.ClientId == client.ClientId : x.ClientName == client.ClientName)
                                                 .FirstOrDefaultAsync();

            UpsertClientRedirectUris(client, existingClient);

            UpsertClientPostLogoutRedirectUris(client, existingClient);

            UpsertClientScopes(client, existingClient);
            
            return true;
        }

        /// <summary>
        /// Appends each redirect URI from the model that is not already stored. The comparison is
        /// exact and case-sensitive, because the HashSet and Except use the default string
        /// comparer.
        /// </summary>
        private void UpsertClientRedirectUris(Client client, ClientEntity existingClient)
        {
            var existentUris = existingClient.RedirectUris.Select(s => s.RedirectUri).ToHashSet();

            var urisToInsert = client.RedirectUris.Except(existentUris).ToList();
            if (!urisToInsert.Any())
            {
                _logger.Information("No new redirect uris to add for client {clientName}", client.ClientName);
                return;
            }

            _logger.Information("Adding {redirectUriCount} redirect uris for client {clientName}",
                                urisToInsert.Count, client.ClientName);

            foreach (var redirectUri in urisToInsert)
            {
                existingClient.RedirectUris.Add(new ClientRedirectUri() { RedirectUri = redirectUri });
            }
        }

        /// <summary>
        /// Same merge as for redirect URIs, applied to post-logout redirect URIs: only values
        /// missing from the stored set are appended, and nothing is removed.
        /// </summary>
        private void UpsertClientPostLogoutRedirectUris(Client client, ClientEntity existingClient)
        {
            var existentPostLogoutRedirectUris = existingClient.PostLogoutRedirectUris.Select(s => s.PostLogoutRedirectUri).ToHashSet();

            var postLogoutRedirectUrisToInsert = client.PostLogoutRedirectUris.Except(existentPostLogoutRedirectUris).ToList();
            if (!postLogoutRedirectUrisToInsert.Any())
            {
                _logger.Information("No new PostLogoutRedirectUris to add for client {clientName}", client.ClientName);
                return;
            }

            _logger.Information("Adding {redirectUriCount} PostLogoutRedirectUris for client {clientName}",
                                postLogoutRedirectUrisToInsert.Count, client.ClientName);

            foreach (var postLogoutRedirectUri in postLogoutRedirectUrisToInsert)
            {
                existingClient.PostLogoutRedirectUris.Add(new ClientPostLogoutRedirectUri() { PostLogoutRedirectUri = postLogoutRedirectUri });
            }
        }

        /// <summary>
        /// Appends the scopes that the model allows but the stored client lacks. Stored scopes that
        /// the model does not list are kept, so scopes can be added across runs but are never taken
        /// away here.
        /// </summary>
        private void UpsertClientScopes(Client client, ClientEntity existingClient)
        {
            var existingScopes = existingClient.AllowedScopes.Select(s => s.Scope).ToHashSet();

            var scopesToAdd = client.AllowedScopes.Except(existingScopes).ToList();
            if (!scopesToAdd.Any())
            {
                _logger.Information("No new scopes to add for client {clientName}", client.ClientName);
                return;
            }

            _logger.Information("Adding {scopesCount} scopes for client {clientName}",
                                scopesToAdd.Count, client.ClientName);

            foreach (var scope in scopesToAdd)
            {
                existingClient.AllowedScopes.Add(new ClientScope() { Scope = scope });
            }
        }
    }
}
