/*
 * Checks the identity server by fetching its OpenID Connect discovery document from the configured
 * Authority through the named "IdentityServerTokenClient" client. A success status is reported as
 * Healthy. Any other status is Unhealthy, with the status code and response body in the
 * description.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Diagnostics.HealthChecks;
using Microsoft.Extensions.Options;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Extensions;

namespace UiPath.TestManagementHub.WebAPI.HealthChecks;

/// <summary>
///  Identity Server Health Check implementation
/// </summary>
public class IdentityHealthCheck : IHealthCheck
{
    private const string WellKnownConfiguration = "/.well-known/openid-configuration";
    private readonly IHttpClientFactory _httpClientFactory;
    private readonly IdentityServerConfiguration _identityServerConfig;

    public IdentityHealthCheck(
        IOptions<IdentityServerConfiguration> identityServerConfig,
        IHttpClientFactory httpClientFactory)
    {
        _httpClientFactory = httpClientFactory;
        _identityServerConfig = identityServerConfig.Value;
    }

    /// <summary>
    /// Status based on the Identity server availability.
    /// </summary>
    public async Task<HealthCheckResult> CheckHealthAsync(HealthCheckContext context,
        CancellationToken cancellationToken = default)
    {
        var metaDataUrl = _identityServerConfig.Authority.CombineAsUrlPath(WellKnownConfiguration);
        using var httpClient = _httpClientFactory.CreateClient("IdentityServerTokenClient");
        // Network failures and timeouts from GetAsync are not caught here; they propagate, and the
        // health check service reports them with the Unhealthy failureStatus set at registration.
        var response = await httpClient.GetAsync(metaDataUrl, cancellationToken);
        if (response.IsSuccessStatusCode)
        {
            return new HealthCheckResult(HealthStatus.Healthy);
        }

        // Including the body lets the probe response show the identity server's own error text
        // next to the status code, as in "…but with NotFound: <body>".
        var responseContent = await response.Content.ReadAsStringAsync();

        return new HealthCheckResult(
            HealthStatus.Unhealthy,
            $"Identity server did not respond with success status code, but with {response.StatusCode}: {responseContent}");
    }
}
