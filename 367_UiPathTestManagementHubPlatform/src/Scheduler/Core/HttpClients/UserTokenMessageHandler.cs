using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Net.Http.Headers;
using UiPath.TestManagementHub.Common.Security;

namespace UiPath.Scheduler.Core.HttpClients;

/// <summary>
/// Primary handler that passes the signed-in user's own token through: the access token kept in
/// the user's claims, else the bearer token of the incoming request. With no request in flight
/// the call goes out without one.
/// </summary>
public class UserTokenMessageHandler : HttpClientHandler
{
    private readonly IServiceProvider _serviceProvider;

    public UserTokenMessageHandler(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
    }

    protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        var httpContext = _serviceProvider.GetService<IHttpContextAccessor>()?.HttpContext;
        var token = httpContext?.User?.FindFirst(TMHClaims.ClaimAccessToken)?.Value;
        if (string.IsNullOrEmpty(token))
        {
            var header = httpContext?.Request.Headers[HeaderNames.Authorization].ToString();
            if (header?.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) == true)
            {
                token = header.Substring("Bearer ".Length).Trim();
            }
        }

        if (!string.IsNullOrEmpty(token))
        {
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
        }

        return base.SendAsync(request, cancellationToken);
    }
}
