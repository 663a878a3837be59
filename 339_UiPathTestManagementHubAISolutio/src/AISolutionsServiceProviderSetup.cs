/*
 * Registers the AI solutions module's services with the dependency injection container: the LLM
 * activity service, a scheduler, an HTTP client for the LLM gateway with its gateway service, the
 * notification facade and two event handlers. AddAISolutions reads the basic and orchestrator
 * settings and puts the orchestrator client credentials into the gateway client's service
 * configuration. AddMappingProfiles and AddDbContext are plain static methods that other setup
 * code calls with a mapper configuration or with database options.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using UiPath.Scheduler.Core.HttpClients;
using UiPath.TestManagementHub.AISolutions.BackgroundTasks;
using UiPath.TestManagementHub.AISolutions.Clients;
using UiPath.TestManagementHub.AISolutions.Handlers;
using UiPath.TestManagementHub.AISolutions.Mapping;
using UiPath.TestManagementHub.AISolutions.Abstractions.Services;
using UiPath.TestManagementHub.AISolutions.Persistence;
using UiPath.TestManagementHub.AISolutions.ProcessManagers;
using UiPath.TestManagementHub.AISolutions.Services;
using UiPath.TestManagementHub.AISolutions.Services.Impl;
using UiPath.TestManagementHub.Common;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Platform.HttpClients;
using UiPath.TestManagementHub.WebApiCommon;
using System.Net.Http;

namespace UiPath.TestManagementHub.AISolutions
{
    public static class AISolutionsServiceProviderSetup
    {
         public static void AddAISolutions(this IServiceCollection services, IConfiguration configuration)
         {
            // Both settings objects are read once, at registration time, and their values are
            // built into the gateway client configuration below, so later configuration changes
            // are not seen by that client.
            var basicConfiguration = configuration.GetConfig<BasicConfiguration>();
            var orchestratorConfiguration = configuration.GetConfig<OrchestratorConfiguration>();
            
            services.AddTransient<ILlmActivityService, LlmActivityService>();
            services.AddAISolutionsScheduler(configuration);
            
            // AddS2SClient returns the same collection, which lets the scoped gateway service
            // registration chain directly after the typed client.
            services
                .AddS2SClient<ILlmGatewayClient, LlmGatewayClient>(new PlatformServiceConfiguration
                {
                    ServiceName = "LlmGatewayClient",
                    ClientId = orchestratorConfiguration.ClientId,
                    ClientSecret = orchestratorConfiguration.ClientSecret,
                    Scopes = OAuthScopes.LlmGatewayScopes,
                }, basicConfiguration)
                .AddScoped<ILlmGatewayService, LlmGatewayService>();

            services.AddTransient<ILlmActivityNotificationFacade, LlmActivityNotificationFacade>();
            services.AddEventHandler<GenerateTestCasesMessageHandler>();
            services.AddEventHandler<LlmActivityNotificationProcessManager>();
        }

        public static void AddMappingProfiles(IMapperConfigurationExpression mc)
            => mc.AddProfile<AISolutionsProfile>();

        public static void AddDbContext(IServiceCollection services, DbContextOptions dbContextOptions)
        {
            // A new context is built on every resolution, and every context shares the one
            // dbContextOptions instance passed in here.
            services
                .AddTransient<AISolutionsDbContext>(s =>
                {
                    // The properties provider comes from the provider resolving the context, so a
                    // context resolved inside a scope gets that scope's provider.
                    var contextProvider = s.GetRequiredService<IContextPropertiesProvider>();
                    return new AISolutionsDbContext(contextProvider, dbContextOptions);
                });
        }

        private static IServiceCollection AddS2SClient<TClient, TImplementation>(this IServiceCollection services, PlatformServiceConfiguration serviceConfig, BasicConfiguration basicConfiguration)
            where TClient : class
            where TImplementation : class, TClient
        {
            // The typed client is registered under the name held in ServiceName, and its primary
            // handler is replaced by LlmGatewayClientHandler, built from the service provider that
            // the handler factory supplies. GetService returns null when no
            // IOperationContextAccessor is registered, so the handler can receive null there
            // instead of registration failing.
            services.AddHttpClient<TClient, TImplementation>(serviceConfig.ServiceName)
                .ConfigurePrimaryHttpMessageHandler((serviceProvider) => new LlmGatewayClientHandler(serviceProvider, basicConfiguration, serviceConfig, serviceProvider.GetService<IOperationContextAccessor>()));

            // Returned so that calls can be chained, as AddAISolutions does.
            return services;
        }
    }
}
