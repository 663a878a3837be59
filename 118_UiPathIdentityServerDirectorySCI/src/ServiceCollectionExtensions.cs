/*
 * Registers a named HttpClient with a 60-second timeout.
 */
using Microsoft.Extensions.DependencyInjection;
using System;

namespace UiPath.IdentityServer.Directory.SCIM.Read
{
    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection AddUiPathScimHttpClient(this IServiceCollection services)
        {
            // Only clients created from IHttpClientFactory with the exact name "ScimClient" get
            // this timeout.
            services.AddHttpClient("ScimClient")
                .ConfigureHttpClient(client =>
                {
                    client.Timeout = TimeSpan.FromSeconds(60);
                });
            return services;
        }
    }
}
