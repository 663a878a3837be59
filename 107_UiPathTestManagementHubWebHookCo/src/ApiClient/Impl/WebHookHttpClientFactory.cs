using System.Net.Http;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebHook.Connector.ApiClient.Authentication;

namespace UiPath.TestManagementHub.WebHook.Connector.ApiClient.Impl;

public class WebHookHttpClientFactory : IWebHookHttpClientFactory
{
    public const string HttpClientName = "WebHook";
    public const string InsecureSslHttpClientName = "WebHookInsecureSsl";

    private readonly IHttpClientFactory _httpClientFactory;
    private readonly IAuthenticationHandlerFactory _authenticationHandlerFactory;
    private readonly IOperationContextAccessor _accessor;

    public WebHookHttpClientFactory(IHttpClientFactory httpClientFactory,
        IAuthenticationHandlerFactory authenticationHandlerFactory, IOperationContextAccessor accessor)
    {
        _httpClientFactory = httpClientFactory;
        _authenticationHandlerFactory = authenticationHandlerFactory;
        _accessor = accessor;
    }

    /// <summary>
    /// A malformed URL throws UriFormatException here, before anything is sent.
    /// </summary>
    public IWebHookHttpClient CreateApiClient(string url, bool allowInsecureSsl)
    {
        var httpClient = _httpClientFactory.CreateClient(allowInsecureSsl ? InsecureSslHttpClientName : HttpClientName);
        return new WebHookHttpClient(httpClient, new Uri(url), _authenticationHandlerFactory, _accessor);
    }
}
