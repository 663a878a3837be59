using System.Collections.Concurrent;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services;
using UiPath.Semantic.Activities.Services.Contracts;

namespace UiPath.ClipboardAI.Services;

/// <summary>
/// Clients of the semantic server take their relative addresses from the server locator and, where the options
/// ask for it, the signed-in user's token; blob storage clients send their absolute addresses as they are.
/// </summary>
internal class HttpClientFactory : IHttpClientFactory
{
    private readonly IUserIdentityProvider _userIdentityProvider;
    private readonly ISemanticServerLocatorService _serverLocatorService;
    private readonly ConcurrentDictionary<(bool, BaseAddressType, TimeSpan?), IHttpClient> _clients = new();

    public HttpClientFactory(IUserIdentityProvider userIdentityProvider, ISemanticServerLocatorService serverLocatorService)
    {
        _userIdentityProvider = userIdentityProvider;
        _serverLocatorService = serverLocatorService;
    }

    public IHttpClient Get(HttpClientOptions options)
    {
        options ??= HttpClientOptions.Default;
        return _clients.GetOrAdd((options.RequiresAuthentication, options.BaseAddressType, options.Timeout), _ => CreateTransient(options));
    }

    public IHttpClient CreateTransient(HttpClientOptions options)
    {
        options ??= HttpClientOptions.Default;
        var client = new HttpClient();
        if (options.Timeout.HasValue)
        {
            client.Timeout = options.Timeout.Value;
        }

        return new HttpClientWrapper(
            client,
            options.RequiresAuthentication ? _userIdentityProvider : null,
            options.BaseAddressType == BaseAddressType.SemanticService ? _serverLocatorService : null)
        {
            RequiresAuthentication = options.RequiresAuthentication
        };
    }
}
