using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Extensions;

namespace UiPath.TestManagementHub.Common;

public class TmHttpClientHandler : HttpClientHandler
{
    private readonly BasicConfiguration _configuration;

    public TmHttpClientHandler(BasicConfiguration configuration)
    {
        _configuration = configuration;
        this.WithCertificateValidation(_configuration.DisableCertificateValidation);
    }

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request,
        CancellationToken cancellationToken)
    {
        var originalUri = request.RequestUri;
        try
        {
            if (_configuration.LocalDevKubernetesEnvironment)
                request.RequestUri = new Uri(request.RequestUri.ToString().Replace("localhost", "host.docker.internal"));

            return await base.SendAsync(request, cancellationToken);
        }
        finally
        {
            // Restoring the URI leaves the caller's request object as it arrived.
            if (_configuration.LocalDevKubernetesEnvironment)
                request.RequestUri = originalUri;
        }
    }
}
