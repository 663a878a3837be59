/*
 * Registers the platform-facing HTTP clients and services with dependency injection, choosing the
 * licensing behaviour from configuration flags. AddPlatform reads the basic, platform and
 * orchestrator settings once. It then registers each client as a typed, named HttpClient whose
 * primary handler supplies authentication: service-to-service clients get S2SHttpClientHandler
 * with the orchestrator client credentials and scopes, and passthrough clients get
 * UserTokenMessageHandler. Each client is paired with a scoped service that consumes it. The
 * default container resolves the last registration of a service type, so the order of the
 * ILicensingService registrations decides which implementation callers receive.
 */
using System.Net.Http;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

using UiPath.Platform.Rbac;
using UiPath.Scheduler.Core.HttpClients;
using UiPath.TestManagementHub.Common;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Platform.Abstractions.Clients;
using UiPath.TestManagementHub.Platform.Abstractions.Services;
using UiPath.TestManagementHub.Platform.HttpClients;
using UiPath.TestManagementHub.Platform.Services;

namespace UiPath.TestManagementHub.Platform;

public static class PlatformProviderSetup
{
    public static void AddPlatform(this IServiceCollection services, IConfiguration configuration)
    {
        BasicConfiguration basicConfig = configuration.GetConfig<BasicConfiguration>();

        PlatformConfiguration platformConfig = configuration.GetConfig<PlatformConfiguration>();
        OrchestratorConfiguration orchestratorConfig = configuration.GetConfig<OrchestratorConfiguration>();

        bool isPlatformIntegrationEnabled = platformConfig.IsPlatformIntegrationEnabled();
        bool isPlatformLicensingEnabled = platformConfig.IsPlatformLicensingEnabled();

        // One PlatformCache instance is shared by all scopes, so values cached in it, such as the
        // per-account license status, outlive a single request.
        services.AddSingleton<IPlatformCache, PlatformCache>();

        if (!isPlatformIntegrationEnabled)
        {
            // Only the integration flag is checked here, so a LicensingService or
            // NullLicensingService registered further down comes later and is the one resolved for
            // a single ILicensingService.
            services.AddScoped<ILicensingService, NullLicensingService>();
        }

        // Rbac Context
        services.AddScoped<IRbacContext, RbacContext>();

        // Identity Server
        services.AddClientWithPassthrough<IIdentityServerClient, IdentityServerClient>("IdentityServerApi")
            .AddScoped<IIdentityService, IdentityService>();

        // OAuth service
        services.AddHttpClient<IOAuthClient, OAuthClient>("OAuthClient")
            .ConfigurePrimaryHttpMessageHandler(
                serviceProvider =>
                {
                    // Options, the HTTP context accessor and the logger are resolved from the
                    // provider each time this factory builds a primary handler, not taken from
                    // AddPlatform's arguments.
                    IOptions<BasicConfiguration> configuration = serviceProvider.GetService<IOptions<BasicConfiguration>>()!;
                    IHttpContextAccessor httpContextAccessor = serviceProvider.GetService<IHttpContextAccessor>()!;
                    IOptions<PlatformConfiguration> tmPlatformOptions = serviceProvider.GetService<IOptions<PlatformConfiguration>>()!;
                    ILogger<TmHttpClientHandlerMultiRegionCis> tmHttpClientLogger = serviceProvider.GetService<ILogger<TmHttpClientHandlerMultiRegionCis>>()!;
                    return new TmHttpClientHandlerMultiRegionCis(configuration.Value, httpContextAccessor, tmPlatformOptions, tmHttpClientLogger);
                });


        services.AddScoped<IOAuthService, OAuthService>();


        // Oms Service
        services.AddS2SClient<IOmsClient, OmsClient>(new PlatformServiceConfiguration()
        {
            ServiceName = OmsClient.Name,
            ClientId = orchestratorConfig.ClientId,
            ClientSecret = orchestratorConfig.ClientSecret,
            Scopes = new[] { OAuthScopes.OmsScope },
        }, basicConfig)
            .AddScoped<IOmsService, OmsService>();

        // TenantMigration
        services.AddS2SClient<IGwsClient, GwsClient>(new PlatformServiceConfiguration()
        {
            ServiceName = GwsClient.Name,
            ClientId = orchestratorConfig.ClientId,
            ClientSecret = orchestratorConfig.ClientSecret,
            Scopes = new[] { OAuthScopes.MoveServiceScope }
        }, basicConfig)
            .AddScoped<IGwsService, GwsService>();


        // Licensing
        if (!isPlatformLicensingEnabled)
        {
            // Returning here skips registering the license resource manager and license accountant
            // clients, so nothing resolved while licensing is off may depend on them.
            services.AddScoped<ILicensingService, NullLicensingService>();
            return;
        }

        // Both helper extensions return the collection, which lets these registrations chain into
        // the final scoped service.
        services
            .AddS2SClient<ILicenseResourceManagerClient, LicenseResourceManagerClient>(
                new PlatformServiceConfiguration()
                {
                    ServiceName = LicenseResourceManagerClient.Name,
                    ClientId = orchestratorConfig.ClientId,
                    ClientSecret = orchestratorConfig.ClientSecret,
                    Scopes = OAuthScopes.ManagementScopes
                },
                basicConfig)
            .AddClientWithPassthrough<ILicenseAccountantClient,
                LicenseAccountantClient>(LicenseAccountantClient.Name)
            .AddScoped<ILicensingService, LicensingService>();
    }

    /// <summary>
    /// The service name doubles as the named HttpClient key. The handler receives the configuration
    /// objects that AddPlatform read at registration, captured by the closure, rather than options
    /// resolved when the handler is created.
    /// </summary>
    private static IServiceCollection AddS2SClient<TClient, TImplementation>(this IServiceCollection services,
        PlatformServiceConfiguration serviceConfig, BasicConfiguration basicConfiguration)
        where TClient : class
        where TImplementation : class, TClient
    {
        services.AddHttpClient<TClient, TImplementation>(serviceConfig.ServiceName)
            .ConfigurePrimaryHttpMessageHandler(
                serviceProvider =>
            {
                return new S2SHttpClientHandler(basicConfiguration, serviceConfig, serviceProvider);
            });

        return services;
    }

    /// <summary>
    /// Unlike AddS2SClient, this helper passes no credentials, and the handler is built from the
    /// service provider alone.
    /// </summary>
    private static IServiceCollection AddClientWithPassthrough<TClient, TImplementation>(this IServiceCollection services, string serviceName)
        where TClient : class
        where TImplementation : class, TClient
    {
        services.AddHttpClient<TClient, TImplementation>(serviceName)
            .ConfigurePrimaryHttpMessageHandler(serviceProvider =>
            {
                return new UserTokenMessageHandler(serviceProvider);
            });

        return services;
    }
}
