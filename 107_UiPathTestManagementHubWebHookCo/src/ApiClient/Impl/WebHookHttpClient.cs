using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebHook.Connector.Abstractions.DTOs;
using UiPath.TestManagementHub.WebHook.Connector.ApiClient.Authentication;
using UiPath.TestManagementHub.WebHook.Connector.Extensions;

namespace UiPath.TestManagementHub.WebHook.Connector.ApiClient.Impl;

/// <summary>
/// Posts events as JSON to one payload URL. The header type and secret are read from the
/// operation context before the first await, while the invocation service's scope still holds them.
/// </summary>
public class WebHookHttpClient : IWebHookHttpClient
{
    private readonly HttpClient _httpClient;
    private readonly Uri _url;
    private readonly IAuthenticationHandlerFactory _authenticationHandlerFactory;
    private readonly IOperationContextAccessor _accessor;

    public WebHookHttpClient(HttpClient httpClient, Uri url, IAuthenticationHandlerFactory authenticationHandlerFactory,
        IOperationContextAccessor accessor)
    {
        _httpClient = httpClient;
        _url = url;
        _authenticationHandlerFactory = authenticationHandlerFactory;
        _accessor = accessor;
    }

    public Task<JObject> InvokeWebHookAsync(EventDto payload)
    {
        var request = new HttpRequestMessage(HttpMethod.Post, _url)
        {
            Content = new StringContent(JsonConvert.SerializeObject(payload), Encoding.UTF8, "application/json")
        };
        var context = _accessor.OperationContext;
        var authentication = _authenticationHandlerFactory.Get(context.WebHookAuthenticationHeaderType())
            .AuthenticateAsync(request, context.WebHookSecret());
        return SendAsync(request, authentication);
    }

    private async Task<JObject> SendAsync(HttpRequestMessage request, Task authentication)
    {
        using (request)
        {
            await authentication;
            using var response = await _httpClient.SendAsync(request, _accessor.CancellationToken);
            var content = await response.Content.ReadAsStringAsync();
            if (!response.IsSuccessStatusCode)
            {
                throw new HttpClientApiException($"Web hook {_url} answered {(int)response.StatusCode}.", response.StatusCode, content);
            }

            return JObject.Parse(content);
        }
    }
}
