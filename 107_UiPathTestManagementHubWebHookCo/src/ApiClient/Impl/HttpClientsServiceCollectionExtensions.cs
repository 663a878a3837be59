using System.Net.Http;
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.WebHook.Connector.ApiClient.Authentication;

namespace UiPath.TestManagementHub.WebHook.Connector.ApiClient.Impl;

public static class HttpClientsServiceCollectionExtensions
{
    /// <summary>
    /// The two named clients the webhook client factory picks from, the second without
    /// certificate checks, and the authentication handler factory.
    /// </summary>
    public static IServiceCollection AddHttpClients(this IServiceCollection services)
    {
        services.AddHttpClient(WebHookHttpClientFactory.HttpClientName);
        services.AddHttpClient(WebHookHttpClientFactory.InsecureSslHttpClientName)
            .ConfigurePrimaryHttpMessageHandler(() => new HttpClientHandler
            {
                ServerCertificateCustomValidationCallback = HttpClientHandler.DangerousAcceptAnyServerCertificateValidator
            });
        services.AddTransient<IAuthenticationHandlerFactory, AuthenticationHandlerFactory>();
        return services;
    }
}
