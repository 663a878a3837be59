/*
 * Obtains a user's access token through the OAuth password grant. It reads the token endpoint from
 * the discovery client and sends the configured client id and secret together with the user's
 * credentials and tenant. It returns only the access token. An error response or any exception is
 * logged and yields null instead of being thrown.
 */
using System.Threading.Tasks;
using IdentityModel.Client;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace UiPath.Orchestrator.Core.IdentityServer;

public sealed class IdentityServerRopcClient : IIdentityServerRopcClient
{
    private readonly IIdentityServerDiscoveryClient _discoveryClient;
    private readonly IdentityServerConfiguration _identityServerConfiguration;
    private readonly ILogger<IdentityServerRopcClient> _logger;
    private readonly HttpClient _httpClient;

    public IdentityServerRopcClient(
        IOptions<IdentityServerConfiguration> identityConfiguration,
        ILogger<IdentityServerRopcClient> logger,
        IIdentityServerDiscoveryClient discoveryClient,
        IHttpClientFactory clientFactory)
    {
        _discoveryClient = discoveryClient;
        _identityServerConfiguration = identityConfiguration.Value;
        _logger = logger;
        _httpClient = clientFactory.CreateClient();
    }

    public async Task<string> GetUserToken(string userName, string password, string tenantGlobalId)
    {
        try
        {
            return await GetUserTokenInternal(userName, password, tenantGlobalId);
        }
        catch (Exception e)
        {
            // Exceptions from discovery or from the HTTP call end here, so callers must check for
            // a null token rather than catch anything.
            _logger.LogError(e, "Could not get user token.");
            return null;
        }
    }

    private async Task<string> GetUserTokenInternal(string userName, string password, string tenantGlobalId)
    {
        var disco = await _discoveryClient.GetDiscoveryDocumentAsync();
        using var passwordTokenRequest = new PasswordTokenRequest
        {
            Address = disco.TokenEndpoint,

            ClientId = _identityServerConfiguration.RopcClientId,
            ClientSecret = _identityServerConfiguration.RopcClientSecret,
            Scope = "openid profile email tenant OrchestratorApiUserAccess IdentityServerApi",

            UserName = userName,
            Password = password,
        };

        // The tenant travels as an acr_values entry of the form tenant:<tenantGlobalId>.
        passwordTokenRequest.Parameters.Add("acr_values", "tenant:" + tenantGlobalId);

        var response = await _httpClient.RequestPasswordTokenAsync(passwordTokenRequest);

        if (response.IsError)
        {
            // Logs the raw response body so the server's reason for the failure is kept.
            _logger.LogWarning("Identity server returned error: {error}", response.Raw);
            return null;
        }

        return response.AccessToken;
    }

}
