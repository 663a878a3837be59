using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.TestManagementHub.Common.Configurations;

namespace UiPath.Scheduler.Core.HttpClients;

/// <summary>
/// Primary handler of the OAuth client: honours the certificate setting of the basic
/// configuration and logs each refused call to the identity service.
/// </summary>
public class TmHttpClientHandlerMultiRegionCis : HttpClientHandler
{
    private readonly ILogger<TmHttpClientHandlerMultiRegionCis> _logger;

    public TmHttpClientHandlerMultiRegionCis(BasicConfiguration configuration, IHttpContextAccessor httpContextAccessor,
        IOptions<PlatformConfiguration> platformOptions, ILogger<TmHttpClientHandlerMultiRegionCis> logger)
    {
        _logger = logger;
        if (configuration?.DisableCertificateValidation == true)
        {
            ServerCertificateCustomValidationCallback = DangerousAcceptAnyServerCertificateValidator;
        }
    }

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        var response = await base.SendAsync(request, cancellationToken);
        if (!response.IsSuccessStatusCode)
        {
            _logger?.LogWarning("The identity service answered {StatusCode} to {Uri}", response.StatusCode, request.RequestUri);
        }

        return response;
    }
}
