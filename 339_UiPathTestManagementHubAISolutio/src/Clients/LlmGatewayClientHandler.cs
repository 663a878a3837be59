using System.Net.Http;
using UiPath.Scheduler.Core.HttpClients;
using UiPath.TestManagementHub.AISolutions.Abstractions.Constants;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.WebApiCommon;

namespace UiPath.TestManagementHub.AISolutions.Clients;

/// <summary>
/// Primary handler of the gateway client: the service-to-service token of the Orchestrator client
/// with the gateway scopes, and the id of the user the request is made for.
/// </summary>
public class LlmGatewayClientHandler : S2SHttpClientHandler
{
    private readonly IOperationContextAccessor _operationContextAccessor;

    public LlmGatewayClientHandler(IServiceProvider serviceProvider, BasicConfiguration basicConfiguration, PlatformServiceConfiguration serviceConfig, IOperationContextAccessor operationContextAccessor)
        : base(basicConfiguration, serviceConfig, serviceProvider)
    {
        _operationContextAccessor = operationContextAccessor;
    }

    protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        var userId = _operationContextAccessor?.OperationContext?.UserContext?.UserId;
        if (userId is Guid id && id != Guid.Empty)
        {
            request.Headers.TryAddWithoutValidation(RequestConstants.UserIdHeader, id.ToString());
        }

        return base.SendAsync(request, cancellationToken);
    }
}
