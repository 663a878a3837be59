/*
 * Registers OAuth/OpenID clients and an API resource in an identity server through its management
 * API, and obtains the access token those management calls need. A caller first gets a token from
 * GetInstallationTokenAsync using master client credentials, then passes it to the other methods.
 * Each of those builds a fresh RestClient with a JWT authenticator and wraps it in a ClientService
 * or ApiResourceService. The register-or-update methods look a client up by id. If it exists, they
 * map it to an UpdateClientCommand and merge in the wanted settings; otherwise they create it.
 * Identity server failures surface as ErrorCodeException, while a 404 on a lookup means "not
 * found".
 */
using System.Net;
using System.Net.Http.Headers;
using AutoMapper;
using IdentityModel.Client;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Authenticators;
using RestSharp.Serializers.NewtonsoftJson;
using UiPath.TestManager.Provisioner.IdentityServer.Api;
using UiPath.TestManager.Provisioner.IdentityServer.Api.Dto;
using UiPath.TestManagementHub.Common;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Security;

namespace UiPath.TestManager.Provisioner.Cli.Services;

public class IdentityServerApi : Interfaces.IIdentityServerApi
{
    /// <summary>
    /// Fixed client ids, so repeated runs look up and update the same clients rather than creating
    /// new ones.
    /// </summary>
    private const string SapSolmanClientName = "SapSolman.OpenId";
    private const string SapSolmanClientId = "2127CA87-FA6C-4200-85D2-8567FF536C8E";
    public const string TestManagerOpenIdClientId = "853E322B-88F0-4B3C-9D72-63C76DF690AD";
    public const string TestManagerOpenIdClientName = "TestManager.OpenId";
    public const string TestManagerS2SClientId = "389BA8E9-3699-41C0-9747-CB58472DFA4D";
    public const string TestManagerS2SClientName = "TestManager.S2S";

    /// <summary>
    /// The factory is used only to get the HTTP client for the token request. The mapper only turns
    /// a fetched Client into an UpdateClientCommand.
    /// </summary>
    private readonly IHttpClientFactory _httpClientFactory;
    private readonly IMapper _mapper;

    public IdentityServerApi(IHttpClientFactory httpClientFactory, IMapper mapper)
    {
        _httpClientFactory = httpClientFactory;
        _mapper = mapper;
    }

    /// <summary>
    /// This lookup has no 404 handling, unlike GetClientIfExists, so a not-found or any other
    /// failure reaches the caller as thrown by ClientService.
    /// </summary>
    public async Task<Client> GetClientByIdAsync(string identityUrl, string identityInstallationToken, string clientId)
    {
        var client = CreateRestClient(identityUrl);
        client.Authenticator = new JwtAuthenticator(identityInstallationToken);
        var service = new ClientService(new IdentityServerRequestHandler(client));
        return await service.GetClientByClientId(clientId);
    }


    /// <summary>
    /// Register in identity server the interactive mode client.
    /// </summary>
    /// <param name="identityUrl"></param>
    /// <param name="identityInstallationToken"></param>
    /// <param name="testManagerUrl"></param>
    /// <param name="oidcClientSecret"></param>
    /// <returns>the client id and the generated secret</returns>
    public async Task<(string ClientId, string Secret)> RegisterOrUpdateInteractiveClientAsync(string identityUrl,
        string identityInstallationToken, string testManagerUrl, string? oidcClientSecret = null)
    {
        // Starts as the fixed id and is replaced by the stored client's id when the client already
        // exists; this value is what gets returned.
        var testManagerOpenIdClientId = TestManagerOpenIdClientId;
        var concatenatedScopes = OAuthScopes.IdentityResourcesScopes
            .Concat(OAuthScopes.IdentityServerApiScopes).ToList();

        // Only null triggers generation. An empty string is kept and sent as the secret, unlike
        // RegisterThirdPartyS2SClientAsync, which also regenerates on empty.
        if (oidcClientSecret == null)
        {
            oidcClientSecret = PasswordGenerator.GenerateRandomPassword(32);
        }

        // Hybrid-flow client whose sign-in and sign-out callbacks are "/api/signin-oidc" and
        // "/api/signout-oidc" appended to testManagerUrl. The authorization code lives 100
        // seconds, and refresh tokens slide and are reused.
        var createClientCommand = new CreateClientCommand
        {
            AllowAccessTokensViaBrowser = false,
            AllowedGrantTypes = new List<string> { "hybrid" },
            AllowedScopes = concatenatedScopes,
            AllowOfflineAccess = true,
            AlwaysIncludeUserClaimsInIdToken = true,
            AlwaysSendClientClaims = true,
            ClientId = TestManagerOpenIdClientId,
            ClientName = TestManagerOpenIdClientName,
            PostLogoutRedirectUris = new List<string> { testManagerUrl.CombineAsUrlPath("/api/signout-oidc") },
            RedirectUris = new List<string>
                { testManagerUrl.CombineAsUrlPath("/api/signin-oidc") },
            RequireClientSecret = true,
            RequireConsent = false,
            RequirePkce = false,
            AuthorizationCodeLifetime = (int)TimeSpan.FromSeconds(100).TotalSeconds,
            RefreshTokenExpiration = TokenExpiration.Sliding,
            RefreshTokenUsage = TokenUsage.ReUse,
            ClientSecrets = new List<string>
                {
                    oidcClientSecret,
                },

        };

        // Returns null when the identity server answers 404; any other HTTP error is thrown as
        // ErrorCodeException.
        var existingOpenIdClient = await GetClientIfExists(identityUrl, identityInstallationToken, createClientCommand.ClientId);
        
        if (existingOpenIdClient is not null)
        {
            testManagerOpenIdClientId = existingOpenIdClient.ClientId;
            // Starting from the stored client keeps every setting that PrepareUpdateClientCommand
            // does not overwrite.
            var updateClientCommand = _mapper.Map<UpdateClientCommand>(existingOpenIdClient);
            PrepareUpdateClientCommand(updateClientCommand, createClientCommand);
            await UpdateClient(identityUrl, identityInstallationToken, updateClientCommand);
            Console.WriteLine("OIDC client updated");
        }
        else
        {
            Console.Write($"OpenID client {createClientCommand.ClientName} not found. Creating the OpenID client ... ");
            // Passes false because the existence check was just done above.
            await CreateClient(identityUrl, identityInstallationToken, createClientCommand, false);
            Console.WriteLine("done");
        }

        // The secret returned is the one sent in the create or update command, so the caller can
        // store it for the Test Manager OpenID client.
        return (testManagerOpenIdClientId, oidcClientSecret)!;
    }


    /// <summary>
    /// Merges the desired interactive settings into an update built from the stored client. URLs
    /// are only ever added, never removed. For example, if the stored client has old sign-in URL A
    /// and the new one is B, the intersection count is 0, not 1, so B is appended and A stays. A
    /// stored URL that differs only in letter case counts as already present.
    /// </summary>
    private void PrepareUpdateClientCommand(UpdateClientCommand updateClientCommand,
        CreateClientCommand createClientCommand)
    {
        if (updateClientCommand.RedirectUris.Intersect(createClientCommand.RedirectUris, StringComparer.InvariantCultureIgnoreCase).Count() !=
            createClientCommand.RedirectUris.Count() ||
            updateClientCommand.PostLogoutRedirectUris
                .Intersect(createClientCommand.PostLogoutRedirectUris,
                    StringComparer.InvariantCultureIgnoreCase).Count() !=
            createClientCommand.PostLogoutRedirectUris.Count())
        {
            Console.Write($"OpenID client {createClientCommand.ClientName} already exists, but urls have changed. Updating client ... ");
            
            updateClientCommand.RedirectUris.AddRange(createClientCommand.RedirectUris.Except(
                updateClientCommand.RedirectUris, StringComparer.InvariantCultureIgnoreCase));
            
            updateClientCommand.PostLogoutRedirectUris.AddRange(createClientCommand.PostLogoutRedirectUris.Except(
                updateClientCommand.PostLogoutRedirectUris,
                StringComparer.InvariantCultureIgnoreCase));
        }

        // This part runs whether or not the URLs changed, so every update rewrites the secret list
        // with the create command's single secret.
        Console.WriteLine("Updating secrets in OIDC client");
        
        updateClientCommand.ClientSecrets = createClientCommand.ClientSecrets;
        updateClientCommand.RefreshTokenExpiration = TokenExpiration.Sliding;
        updateClientCommand.RefreshTokenUsage = TokenUsage.ReUse;
        // Lifetimes come from the create command, which does not set them in its initializer, so
        // they carry whatever defaults CreateClientCommand has.
        updateClientCommand.AbsoluteRefreshTokenLifetime =
            createClientCommand.AbsoluteRefreshTokenLifetime;
        updateClientCommand.SlidingRefreshTokenLifetime = createClientCommand.SlidingRefreshTokenLifetime;
        updateClientCommand.AllowOfflineAccess = true;
        updateClientCommand.RequireClientSecret = true;
    }

    /// <summary>
    /// Thin wrapper; the interactive and legacy variants differ only in the client id and name
    /// passed to the shared routine.
    /// </summary>
    public async Task RegisterOrUpdateSapSolmanInteractiveClientAsync(string identityUrl,
        string identityInstallationToken)
    {
        await RegisterOrUpdateSapSolmanClientAsync(identityUrl, identityInstallationToken, SapSolmanClientId,
            SapSolmanClientName);
    }

    public async Task RegisterOrUpdateSapSolmanLegacyInteractiveClientAsync(string identityUrl,
        string identityInstallationToken)
    {
        await RegisterOrUpdateSapSolmanClientAsync(identityUrl, identityInstallationToken,
            "tmhapiclient", "SapSolman.OpenId.Legacy");
    }

    /// <summary>
    /// Register in identity server the S2S client.
    /// </summary>
    /// <param name="identityUrl"></param>
    /// <param name="identityInstallationToken"></param>
    /// <returns>the generated S2S client secret</returns>
    public async Task<(string ClientId, string S2SClientSecret)> RegisterOrUpdateTestManagerS2SClientAsync(string identityUrl,
        string identityInstallationToken, string? s2sClientSecret = null)
    {
        // As with the interactive client, only null triggers a generated secret.
        if (s2sClientSecret == null)
        {
            s2sClientSecret = PasswordGenerator.GenerateRandomPassword(32);
        }

        // Union removes duplicate scope names across the four scope groups.
        var concatenatedScopes = OAuthScopes.BaseScopes
            .Union(OAuthScopes.MultitenancyScopes).Union(OAuthScopes.IdentityServerApiScopes).Union(OAuthScopes.ManagementScopes).ToList();

        var createClientCommand = new CreateClientCommand
        {
            AllowedGrantTypes = new List<string> { "client_credentials" },
            AllowedScopes = concatenatedScopes,
            ClientId = TestManagerS2SClientId,
            ClientName = TestManagerS2SClientName,
            ClientSecrets = new List<string>
                {
                    s2sClientSecret,
                },
            RequireConsent = false,
            RequireClientSecret = true,
        };

        // Returns null on 404; any other HTTP error is thrown as ErrorCodeException.
        var existingS2SClient =
            await GetClientIfExists(identityUrl, identityInstallationToken, TestManagerS2SClientId);
        if (existingS2SClient != null)
        {
            Console.Write(
                $"OpenID client {createClientCommand.ClientName} already exists. Updating client ... ");
            // The update keeps the stored client's grant types and other settings, replaces the
            // secrets, and adds any missing scopes.
            var updateClientCommand = _mapper.Map<UpdateClientCommand>(existingS2SClient);
            updateClientCommand.RequireClientSecret = createClientCommand.RequireClientSecret;
            updateClientCommand.ClientSecrets = createClientCommand.ClientSecrets;
            // Duplicates in the stored scopes are removed first. Desired scopes are then appended
            // using the default case-sensitive comparison; stored scopes are never removed.
            updateClientCommand.AllowedScopes = updateClientCommand.AllowedScopes.Distinct().ToList();
            updateClientCommand.AllowedScopes.AddRange(
                createClientCommand.AllowedScopes.Except(updateClientCommand.AllowedScopes));
            await UpdateClient(identityUrl, identityInstallationToken, updateClientCommand);
            Console.WriteLine("done");
        }
        else
        {
            Console.Write(
                $"OpenID client {createClientCommand.ClientName} not found. Creating the OpenID client ... ");
            await CreateClient(identityUrl, identityInstallationToken, createClientCommand, false);
            Console.WriteLine("done");
        }

        // Returns the fixed id, not the stored client's id, together with the secret just written.
        return (TestManagerS2SClientId, s2sClientSecret)!;
    }

    /// <summary>
    /// Creates the "TestManager" API resource only when a lookup by that name finds nothing. An
    /// existing resource is left unchanged, even if its settings differ.
    /// </summary>
    public async Task RegisterApiResourceAsync(string identityUrl, string identityInstallationToken)
    {
        var existingApiResource = await GetApiResourceAsync(identityUrl, identityInstallationToken, "TestManager");

        if (existingApiResource is not null)
        {
            Console.WriteLine($"Api resource TestManager already exists. No action required.");
            return;
        }

        Console.Write($"Api resource TestManager not found. Creating the api resource ... ");

        var createApiResource = new CreateApiResourceCommand
        {
            Name = "TestManager",
            DisplayName = "TestManager",
            UserClaims = new List<string>()
        };

        var client = CreateRestClient(identityUrl);
        client.Authenticator = new JwtAuthenticator(identityInstallationToken);
        var service = new ApiResourceService(new IdentityServerRequestHandler(client));
        // Any failure while creating, not only HTTP errors, is wrapped in the OpenID-client error
        // code.
        try
        {
            await service.CreateApiResource(createApiResource);
        }
        catch (Exception ex)
        {
            throw new ErrorCodeException(ErrorCodes.IDENTITY_ERROR_OPENID_CLIENT, ex);
        }

        Console.WriteLine("done");
    }

    public async Task<ApiResource?> GetApiResourceAsync(string identityUrl, string identityInstallationToken,
        string ressourceName)
    {
        var client = CreateRestClient(identityUrl);
        client.Authenticator = new JwtAuthenticator(identityInstallationToken);
        var service = new ApiResourceService(new IdentityServerRequestHandler(client));

        // A 404 means the resource does not exist and yields null. Other HttpExceptions are
        // wrapped in ErrorCodeException, and exceptions of other types propagate unchanged.
        try
        {
            return await service.GetApiResourceByName(ressourceName);
        }
        catch (HttpException e) when (e.StatusCode == HttpStatusCode.NotFound)
        {
            return null;
        }
        catch (HttpException e) when (e.StatusCode != HttpStatusCode.NotFound)
        {
            throw new ErrorCodeException(ErrorCodes.IDENTITY_ERROR_OPENID_CLIENT, e);
        }
    }

    
    /// <summary>
    /// Register a third-party S2S client in the Identity Server.
    /// </summary>
    public async Task<(string ClientId, string ClientName, string ClientSecret)> RegisterThirdPartyS2SClientAsync(string identityUrl, string identityInstallationToken, List<string> requestedScopes, string? requestedClientName = null, string? requestedClientId = null, string? requestedClientSecret = null)
    {
        
        // An empty or null requested id becomes "TestManager.ThirdPartyClient." followed by a new
        // GUID, so each such call targets a new id.
        var clientId = string.IsNullOrEmpty(requestedClientId) ? $"TestManager.ThirdPartyClient.{Guid.NewGuid().ToString()}" : requestedClientId;
        // Empty or null requests get a generated secret, called with argument 32.
        var clientSecret = string.IsNullOrEmpty(requestedClientSecret) ? PasswordGenerator.GenerateRandomPassword(32).ToString() : requestedClientSecret;
        // Without a requested name, the display name falls back to the client id.
        var clientName = string.IsNullOrEmpty(requestedClientName) ? clientId : requestedClientName;
        
        // Determine which scopes can be added to the client, based on the requested scopes and the scopes recognized by TestManager.
        var recognizedScopes = OAuthScopeNames.GetAllScopes(includeModifiers: true);
        
        // Requested scopes outside the recognized set are dropped silently. An empty or fully
        // unrecognized request still produces a client that has only the mandatory scope added
        // next.
        var allowedScopes = requestedScopes.Where(s => recognizedScopes.Contains(s)).ToList();
        
        // These are mandatory scopes:
        allowedScopes.Add(OAuthScopes.TenantAuthorizationFullAccessScope);
        
        // Machine-to-machine client with no redirect URIs. In seconds the lifetimes are: identity
        // token 300, access token 3600, authorization code 300, absolute refresh 2592000, and
        // sliding refresh 1296000.
        var createClientCommand = new CreateClientCommand
        {
            AllowAccessTokensViaBrowser = false,
            AllowedGrantTypes = new List<string> { "client_credentials" },
            AllowedScopes = allowedScopes,
            AllowOfflineAccess = false,
            AlwaysIncludeUserClaimsInIdToken = false,
            AlwaysSendClientClaims = false,
            ClientId = clientId,
            ClientName = clientName,
            ClientSecrets = new List<string>
            {
                clientSecret,
            },
            PostLogoutRedirectUris = new List<string>(), 
            RedirectUris = new List<string>(),
            RequireClientSecret = true,
            RequireConsent = false,
            RequirePkce = false,
            
            // Client defaults:
            IdentityTokenLifetime = (int)TimeSpan.FromMinutes(5).TotalSeconds,
            AccessTokenLifetime = (int)TimeSpan.FromHours(1).TotalSeconds,
            AuthorizationCodeLifetime = (int)TimeSpan.FromMinutes(5).TotalSeconds,
            AbsoluteRefreshTokenLifetime = (int)TimeSpan.FromDays(30).TotalSeconds,
            SlidingRefreshTokenLifetime = (int)TimeSpan.FromDays(15).TotalSeconds,
            UpdateAccessTokenClaimsOnRefresh = false,
            RefreshTokenExpiration = TokenExpiration.Sliding,
        };

        // Passing true makes CreateClient look the id up first and return false instead of
        // overwriting an existing client.
        var wasCreated = await CreateClient(identityUrl, identityInstallationToken, createClientCommand, true);
        
        // An existing client with this id is an error here rather than being updated, unlike the
        // other register methods.
        if (!wasCreated)
        {
            throw new ErrorCodeException(ErrorCodes.IDENTITY_ERROR_CLIENT_ALREADY_EXIST);
        }
        
        return (clientId, clientName, clientSecret);
    }

    /// <summary>
    /// Gets the installation token
    /// </summary>
    /// <param name="identityUrl">the identity server url</param>
    /// <param name="masterClientId">the master openid client id</param>
    /// <param name="masterClientSecret">the master openid client secret</param>
    /// <returns>The access token</returns>
    public async Task<string> GetInstallationTokenAsync(string identityUrl, string masterClientId,
        string masterClientSecret)
    {
        // Token endpoint path appended to the identity server URL.
        var discoveryDocumentAddress = identityUrl.CombineAsUrlPath("/connect/token");
        
        var webClient = _httpClientFactory.CreateClient("IdentityServer");
        // Space-separated scopes requested for the token; these grant the client-management access
        // the other methods rely on.
        const string scopes = "IdentityServerClientManagement IdentityServerApi";
        var clientCredentialsRequest = new ClientCredentialsTokenRequest
        {
            Address = discoveryDocumentAddress,
            ClientId = masterClientId,
            ClientSecret = masterClientSecret,
            Scope = scopes
        };

        // IdentityModel sends a client_credentials request. A protocol error response leaves
        // AccessToken empty instead of throwing, which the check below turns into an
        // ErrorCodeException.
        var response = await webClient.RequestClientCredentialsTokenAsync(clientCredentialsRequest);

        if (!string.IsNullOrWhiteSpace(response.AccessToken))
        {
            return response.AccessToken;
        }

        throw new ErrorCodeException(ErrorCodes.IDENTITY_ERROR_UNABLE_TO_CREATE_INSTALLATION_ACCESS_TOKEN);
    }

    /// <summary>
    /// Each operation gets its own RestClient built here; callers then attach the installation
    /// token as a JWT authenticator.
    /// </summary>
    private IRestClient CreateRestClient(string identityUrl)
    {
        var client = new RestClient(identityUrl);
        client.UseNewtonsoftJson();
        client.FailOnDeserializationError = true; // to make sure invalid states are not ignored
        return client;
    }

    /// <summary>
    /// When checkIfExist is true, this returns false if the client id already exists and true after
    /// creating it. When it is false, it creates unconditionally and returns true. Creation
    /// failures of any type become ErrorCodeException.
    /// </summary>
    private async Task<bool> CreateClient(string identityUrl, string identityInstallationToken, CreateClientCommand createClientCommand, bool checkIfExist)
    {
        var client = CreateRestClient(identityUrl);

        client.Authenticator = new JwtAuthenticator(identityInstallationToken);
        var requestHandler = new IdentityServerRequestHandler(client);
        var clientService = new ClientService(requestHandler);

        // A non-null lookup result stops here. A 404 falls through to creation, and other HTTP
        // errors are wrapped.
        if (checkIfExist)
        {
            try
            {
                var existingClient = await clientService.GetClientByClientId(createClientCommand.ClientId);

                if (existingClient != null)
                {
                    Console.WriteLine(
                        $"OpenID client {createClientCommand.ClientName} already exists. No action required.");

                    return false;
                }
            }
            catch (HttpException e)
            {
                if (e.StatusCode != HttpStatusCode.NotFound)
                {
                    throw new ErrorCodeException(ErrorCodes.IDENTITY_ERROR_OPENID_CLIENT, e);
                }
            }
        }

        try
        {
            // Progress text is printed only in the checked mode, because callers passing false
            // print their own messages around the call.
            if (checkIfExist)
            {
                Console.Write(
                    $"OpenID client {createClientCommand.ClientName} not found. Creating the OpenID client ... ");
            }

            await clientService.CreateClient(createClientCommand);

            if (checkIfExist)
            {
                Console.WriteLine("done");
            }

            return true;
        }
        catch (Exception ex)
        {
            throw new ErrorCodeException(ErrorCodes.IDENTITY_ERROR_OPENID_CLIENT, ex);
        }
    }

    /// <summary>
    /// Always returns true or throws; the callers in this class ignore the result.
    /// </summary>
    private async Task<bool> UpdateClient(string identityUrl, string identityInstallationToken,
        UpdateClientCommand updateClientCommand)
    {
        var client = CreateRestClient(identityUrl);

        client.Authenticator = new JwtAuthenticator(identityInstallationToken);
        var requestHandler = new IdentityServerRequestHandler(client);
        var clientService = new ClientService(requestHandler);

        try
        {
            await clientService.UpdateClient(updateClientCommand);
            return true;
        }
        catch (Exception ex)
        {
            throw new ErrorCodeException(ErrorCodes.IDENTITY_ERROR_OPENID_CLIENT, ex);
        }
    }

    /// <summary>
    /// Yields null both when the service returns null and when it fails with 404. Every other
    /// HttpException is wrapped in ErrorCodeException, and non-HTTP exceptions propagate.
    /// </summary>
    private async Task<Client?> GetClientIfExists(string identityUrl, string identityInstallationToken,
        string? clientId)
    {
        var client = CreateRestClient(identityUrl);

        client.Authenticator = new JwtAuthenticator(identityInstallationToken);
        var requestHandler = new IdentityServerRequestHandler(client);
        var clientService = new ClientService(requestHandler);
        Client? existingClient;
        try
        {
            existingClient = await clientService.GetClientByClientId(clientId);
        }
        catch (HttpException e)
        {
            if (e.StatusCode != HttpStatusCode.NotFound)
            {
                throw new ErrorCodeException(ErrorCodes.IDENTITY_ERROR_OPENID_CLIENT, e);
            }

            existingClient = null;
        }

        return existingClient;
    }

    /// <summary>
    /// Shared by both SAP Solman variants. It creates the client if missing, and otherwise only
    /// adds missing scopes; stored redirect URIs and other settings are left as they are.
    /// </summary>
    private async Task RegisterOrUpdateSapSolmanClientAsync(string identityUrl, string identityInstallationToken,
        string clientId, string clientName)
    {
        // Six scopes in total: four base ones plus the two added below, one of them carrying the
        // Write modifier.
        var allowedScopes = new List<string>
        {
            "TestManager",
            "email",
            "profile",
            "openid",
        };

        allowedScopes.Add("TM.TestExecutions");
        allowedScopes.Add($"TM.TestCases.{OAuthScopeModifiers.Write}");

        // Public client using the authorization code flow with PKCE and no secret. It redirects to
        // local loopback port 44375 or a custom-scheme URI. Lifetimes in seconds are: access token
        // 3600, absolute refresh 2592000, and sliding refresh 8640000.
        var createClientCommand = new CreateClientCommand
        {
            AllowAccessTokensViaBrowser = false,
            AllowedGrantTypes = new List<string> { "authorization_code" },
            AllowedScopes = allowedScopes,
            AllowOfflineAccess = true,
            AlwaysIncludeUserClaimsInIdToken = true,
            AlwaysSendClientClaims = false,
            ClientId = clientId,
            ClientName = clientName,
            ClientSecrets = new List<string>(),
            PostLogoutRedirectUris = new List<string>(),
            RedirectUris = new List<string>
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

        };


        var existingClient = await GetClientIfExists(identityUrl, identityInstallationToken, clientId);

        if (existingClient is not null)
        {
            // A case-sensitive subset test. If the stored client holds 4 of the 6 scopes, the
            // intersection is 4, not 6, so the 2 missing ones are appended. If all 6 are present,
            // no update call is made.
            if (existingClient.AllowedScopes.Intersect(createClientCommand.AllowedScopes).Count() != createClientCommand.AllowedScopes.Count())
            {
                var updateClientCommand = _mapper.Map<UpdateClientCommand>(existingClient);
                updateClientCommand.AllowedScopes.AddRange(createClientCommand.AllowedScopes.Except(updateClientCommand.AllowedScopes));
                
                await UpdateClient(identityUrl, identityInstallationToken, updateClientCommand);
            }
        }
        else
        {
            // Passes false because GetClientIfExists has already established that the client is
            // absent.
            await CreateClient(identityUrl, identityInstallationToken, createClientCommand, false);
        }
    }
}
