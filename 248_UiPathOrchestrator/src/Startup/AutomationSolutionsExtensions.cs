/*
 * Registers a named HttpClient for service-to-service calls, setting it up from
 * AutomationSolutionsOptions each time the container builds it. The client's timeout and its
 * primary handler both read the options through the service provider at that point, not when the
 * client is registered. The handler gets the authority, the token issuer URL, the client id and
 * secret, and a fixed scope.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.Orchestrator.AutomationSolutions;
using UiPath.Services.ClientAuthenticationModule;

namespace UiPath.Orchestrator.Startup;

public static class AutomationSolutionsExtensions
{
    public static void AddAutomationSolutions(this IServiceCollection services)
    {
        // Consumers must request the client by this exact name to get this setup.
        services
            .AddHttpClient(
                "AUTOMATION_SOLUTIONS_S2S_CLIENT",
                (sp, client) =>
                {
                    var options = sp.GetRequiredService<IOptions<AutomationSolutionsOptions>>().Value;
                    // For example, a TimeoutSeconds of 30 gives a 30-second timeout; zero or a
                    // negative value makes the HttpClient setter throw.
                    client.Timeout = TimeSpan.FromSeconds(options.TimeoutSeconds);
                })
            .ConfigurePrimaryHttpMessageHandler(sp =>
            {
                var options = sp.GetRequiredService<IOptions<AutomationSolutionsOptions>>().Value;
                var logger = sp.GetRequiredService<ILogger<UiPathHttpClient>>();
                return new UiPathHttpMessageHandler(
                    new UiPathHttpMessageHandlerConfiguration
                    {
                        Authority = options.Authority,
                        BaseUrl = options.TokenIssuerUrl,
                        Scopes = "AutomationSolutions",
                    },
                    new UiPathClientCredentials(options.S2SClientId, options.S2SClientSecret),
                    logger);
            });
    }
}
