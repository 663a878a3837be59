using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using IdentityModel.Client;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Platform.Abstractions.Services;

namespace UiPath.Scheduler.Core.HttpClients;

/// <summary>
/// Primary handler of a platform service's client: each request carries a client-credentials
/// token of the service's own client and scopes, fetched from the identity server's token
/// endpoint and kept in the platform cache under the service's name until shortly before it
/// expires.
/// </summary>
public class S2SHttpClientHandler : HttpClientHandler
{
    private readonly PlatformServiceConfiguration _serviceConfig;
    private readonly IServiceProvider _serviceProvider;

    public S2SHttpClientHandler(BasicConfiguration basicConfiguration, PlatformServiceConfiguration serviceConfig, IServiceProvider serviceProvider)
    {
        _serviceConfig = serviceConfig ?? throw new ArgumentNullException(nameof(serviceConfig));
        _serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
        if (basicConfiguration?.DisableCertificateValidation == true)
        {
            ServerCertificateCustomValidationCallback = DangerousAcceptAnyServerCertificateValidator;
        }
    }

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        var cache = _serviceProvider.GetRequiredService<IPlatformCache>();
        var token = await cache.GetTokenForServiceAsync(_serviceConfig.ServiceName, () => RequestTokenAsync(cancellationToken));
        if (!string.IsNullOrEmpty(token))
        {
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
        }

        return await base.SendAsync(request, cancellationToken);
    }

    private async Task<(string token, DateTime expires)> RequestTokenAsync(CancellationToken cancellationToken)
    {
        var authority = _serviceProvider.GetRequiredService<IOptions<IdentityServerConfiguration>>().Value.Authority;
        using var tokenClient = new HttpClient(new HttpClientHandler { ServerCertificateCustomValidationCallback = ServerCertificateCustomValidationCallback });
        var response = await tokenClient.RequestClientCredentialsTokenAsync(new ClientCredentialsTokenRequest
        {
            Address = authority.TrimEnd('/') + "/connect/token",
            ClientId = _serviceConfig.ClientId,
            ClientSecret = _serviceConfig.ClientSecret,
            Scope = string.Join(" ", _serviceConfig.Scopes ?? Array.Empty<string>())
        }, cancellationToken);

        return response.IsError ? (null, DateTime.MinValue) : (response.AccessToken, DateTime.UtcNow.AddSeconds(response.ExpiresIn));
    }
}
