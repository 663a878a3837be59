/*
 * Sends an event to a WebHook connection's payload URL and returns the reply as a JSON object. It
 * builds an HTTP client from the connection's URL and SSL setting, then stamps the payload with
 * the current operation's correlation id and tenant key, the current UTC time and a fresh event
 * id. It also places the connection's authentication header type and secret into a scoped
 * operation context around the start of the client call.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebHook.Connector.ApiClient;
using UiPath.TestManagementHub.WebHook.Connector.Abstractions.DTOs;
using UiPath.TestManagementHub.WebHook.Connector.Abstractions.Commands;
using UiPath.TestManagementHub.WebHook.Connector.Extensions;

namespace UiPath.TestManagementHub.WebHook.Connector.Services.Impl;

public class WebHookInvocationService : IWebHookInvocationService
{
    private readonly ILogger<WebHookInvocationService> _logger;
    private readonly IWebHookHttpClientFactory _clientFactory;
    private readonly IOperationContextAccessor _accessor;

    public WebHookInvocationService(ILogger<WebHookInvocationService> logger,
        IWebHookHttpClientFactory clientFactory, 
        IOperationContextAccessor accessor)
    {
        _logger = logger;
        _clientFactory = clientFactory;
        _accessor = accessor;
    }

    public Task<JObject> InvokeWebHookAsync(WebHookConnectionDto connection, EventDto payload)
    {
        var httpClient = _clientFactory.CreateApiClient(connection.PayloadUrl, connection.AllowInsecureSsl);
        // These four assignments change the caller's payload object and replace any values already
        // set on it.
        payload.CorrelationId = _accessor.OperationContext.CorrelationId;
        payload.TenantId = _accessor.OperationContext.TenantKey;
        payload.Timestamp = DateTime.UtcNow;
        // A new GUID on every call gives each invocation a distinct event id, even when the same
        // payload is sent again.
        payload.EventId = Guid.NewGuid().ToString();
        _logger.LogInformation($"Invoking web hook {connection.PayloadUrl} with {payload}.");
        // The header type and secret go into a scoped change of the operation context rather than
        // onto the client. The using disposes that scope when this method returns.
        using var withSecret = _accessor
           .SetScoped(oc => oc
               .WithWebHookAuthenticationHeaderType(connection.AuthenticationHeaderType)
               .WithWebHookSecret(connection.Secret));
        return httpClient.InvokeWebHookAsync(payload);
    }
}
