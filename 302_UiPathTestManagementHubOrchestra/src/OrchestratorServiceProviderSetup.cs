/*
 * Registers the orchestrator module with dependency injection: its services and facades, event
 * handlers, request validator, a named HTTP client, scheduler task handlers and, when streaming is
 * on, a message consumer. The flags PollingEnabled and StreamingEnabled from
 * OrchestratorConfiguration decide which polling or streaming parts are added. Handlers that do
 * not depend on either flag are always registered. AddMappingProfiles, AddDbContext and
 * AddOrchestratorConfig are separate helpers that the host calls with an AutoMapper configuration,
 * prebuilt DbContext options and the configuration, respectively.
 */
using AutoMapper;
using FluentValidation;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Internal;
using UiPath.Scheduler.AspNetCore.Extensions;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.Common.BackgroundTasks;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Services;
using UiPath.TestManagementHub.Orchestrator.Api;
using UiPath.TestManagementHub.Orchestrator.BackgroundServices;
using UiPath.TestManagementHub.Orchestrator.BackgroundTasks;
using UiPath.TestManagementHub.Orchestrator.Domain;
using UiPath.TestManagementHub.Orchestrator.Handlers;
using UiPath.TestManagementHub.Orchestrator.Mapping;
using UiPath.TestManagementHub.Orchestrator.Persistence;
using UiPath.TestManagementHub.Orchestrator.ProcessManager;
using UiPath.TestManagementHub.Orchestrator.Services;
using UiPath.TestManagementHub.Orchestrator.Services.Impl;
using UiPath.TestManagementHub.Orchestrator.Validators;
using UiPath.TestManagementHub.WebApiCommon.Extensions;

namespace UiPath.TestManagementHub.Orchestrator;

public static class OrchestratorServiceProviderSetup
{
    public static void AddOrchestrator(this IServiceCollection services, IConfiguration configuration)
    {
        // The configuration sections are read once, when this method runs. Later configuration
        // changes do not alter which services were registered or the MaxDOP value captured below.
        var orchestratorConfig = configuration.GetConfig<OrchestratorConfiguration>();
        var connectionString = configuration.GetConfig<DatabaseConfiguration>().ConnectionStrings.TestManagementHub;
        var platformConfiguration = configuration.GetConfig<PlatformConfiguration>();

        // OrchestratorFacade is registered as transient under two interfaces, so each resolve
        // yields a separate instance. OrchestratorProbeService is a singleton, and the
        // hosted-service factory resolves that same instance, so injected users and the host share
        // one object. The OrchestratorRestService registration is scoped, so it is shared within a
        // scope.
        services
            .AddSingleton<ISystemClock, SystemClock>()
            .AddSingleton<IOrchestratorCache, OrchestratorCache>()
            .AddScoped<IOrchestratorRestService, OrchestratorRestService>()
            .AddTransient<IOrchestratorFacade, OrchestratorFacade>()
            .AddTransient<IOrchestratorSharedService, OrchestratorFacade>()
            .AddTransient<IFolderService, FolderService>()
            .AddTransient<IFolderFacade, FolderFacade>()
            .AddTransient<ITestSetExecutionService, TestSetExecutionService>()
            .AddTransient<ITestSetExecutionFacade, TestSetExecutionFacade>()
            .AddTransient<IChangeImpactPayloadFinderService, ChangeImpactPayloadFinderService>()
            .AddTransient<ITestCaseExecutionService, TestCaseExecutionService>()
            .AddTransient<ITestCaseExecutionFacade, TestCaseExecutionFacade>()
            .AddTransient<ITestCaseFacade, TestCaseFacade>()
            .AddTransient<ITestCaseLogFacade, TestCaseLogFacade>()
            .AddTransient<ITestExecutionService, TestExecutionService>()
            .AddTransient<IOrchestratorSynchronizationTaskService, OrchestratorSynchronizationTaskService>()
            .AddTransient<ITestExecutionFacade, TestExecutionFacade>()
            .AddTransient<ILinkedTestSetService, LinkedTestSetService>()
            .AddTransient<ILinkedTestSetFacade, LinkedTestSetFacade>()
            .AddTransient<ITenantSynchronizationStatusService, TenantSynchronizationStatusService>()
            .AddTransient<IReconciliationService, ReconciliationService>()
            .AddTransient<IOrchestratorDataSynchronizationFacade, OrchestratorDataSynchronizationFacade>()
            .AddTransient<IMessageProcessor, MessageProcessor>()
            .AddSingleton<OrchestratorProbeService>()
            .AddHostedService(serviceProvider => serviceProvider.GetService<OrchestratorProbeService>()!)
            .AddEventHandler<TestSetHandler>()
            .AddEventHandler<ExternalTestSetsProcessManager>()
            .AddEventHandler<TestSetExecutionHandler>()
            .AddEventHandler<TestCaseExecutionHandler>()
            .AddEventHandler<MaintenanceHandler>()
            .AddScoped<IValidator<LinkTestSetRequest>, LinkTestSetRequestValidator>();

        // Registers a named client with default settings; consumers obtain it from
        // IHttpClientFactory by the name "OrchestratorClient".
        services.AddHttpClient("OrchestratorClient");

        // PollingEnabled also gates the two polling handlers inside the scheduler setup. The
        // initializer and those handlers are added or left out together.
        if (orchestratorConfig.PollingEnabled)
        {
            services.AddSingleton<IBackgroundTaskInitializer, OrchestratorTasksInitializer>();
        }

        services.AddScheduler(scheduler =>
        {
            // The task service stores its tasks through the TestManagementHub connection string,
            // with the two string arguments passed to the scheduler as they stand. Every task of
            // this service passes through the interceptor, which lives as a single instance.
            scheduler.AddTaskService<OrchestratorBackgroundTask>(connectionString, "BackgroundTasks", "tmorch", serviceBuilder =>
                {
                    serviceBuilder.AddTaskInterceptor<OrchestratorTasksInterceptor>(ServiceLifetime.Singleton);
                }, options =>
                {
                    // MaxDOP is overridden only when both cloud mode and the override flag are
                    // true. Otherwise the scheduler keeps its own default.
                    if (platformConfiguration.CloudEnabled && orchestratorConfig.OverrideOrchestratorSyncTasksMaxDOP)
                    {
                        options.MaxDOP = orchestratorConfig.OrchestratorSyncTasksMaxDOP;
                    }
                });

            // These polling handlers are singletons, unlike the scoped handlers below.
            if (orchestratorConfig.PollingEnabled)
            {
                scheduler.AddTaskHandler<TestSetsSyncService>(ServiceLifetime.Singleton);
                scheduler.AddTaskHandler<TestSetExecutionsSyncService>(ServiceLifetime.Singleton);
            }

            // The test case assignments handler runs only in streaming mode, matching the consumer
            // registered at the end.
            if (orchestratorConfig.StreamingEnabled)
            {
                scheduler.AddTaskHandler<TestSetsTestCaseAssignmentsTaskHandler>(ServiceLifetime.Scoped);
            }

            // The reconciliation, fetch, sync and re-execution handlers are registered whatever
            // the polling and streaming flags are, each with a scoped lifetime.
            scheduler.AddTaskHandler<TestSetExecutionsReconciliationHandler>(ServiceLifetime.Scoped);
            scheduler.AddTaskHandler<TestSetsReconciliationHandler>(ServiceLifetime.Scoped);
            scheduler.AddTaskHandler<FetchTestCaseExecutionDetailsHandler>(ServiceLifetime.Scoped);
            scheduler.AddTaskHandler<SyncAssertionAndScreenshotHandler>(ServiceLifetime.Scoped);
            scheduler.AddTaskHandler<FetchTestCaseExecutionAttachmentHandler>(ServiceLifetime.Scoped);
            scheduler.AddTaskHandler<FetchTestSetExecutionDetailsHandler>(ServiceLifetime.Scoped);
            scheduler.AddTaskHandler<ReExecutionSyncBackgroundTaskHandler>(ServiceLifetime.Scoped);
        });

        // The consumer is registered against the messaging abstraction only when streaming is
        // enabled; with streaming off, nothing consumes the orchestrator messages here.
        if (orchestratorConfig.StreamingEnabled)
        {
            services.AddSingleton<Messaging.Abstractions.IConsumerService, OrchestratorConsumerService>();
        }
    }

    /// <summary>
    /// Adds the module's eight AutoMapper profiles to the configuration expression supplied by the
    /// caller.
    /// </summary>
    public static void AddMappingProfiles(IMapperConfigurationExpression mc)
    {
        mc.AddProfile<SynchronizationStatusProfile>();
        mc.AddProfile<FolderProfile>();
        mc.AddProfile<TestSetProfile>();
        mc.AddProfile<TestExecutionProfile>();
        mc.AddProfile<TestSetExecutionProfile>();
        mc.AddProfile<TestCaseExecutionProfile>();
        mc.AddProfile<ReconciliationProfile>();
        mc.AddProfile<OrchestratorSynchronizationTaskProfile>();
    }

    /// <summary>
    /// Each resolve builds a new OrchestratorDbContext from the shared options.
    /// IContextPropertiesProvider must already be registered, or GetRequiredService throws when the
    /// context is first requested.
    /// </summary>
    public static void AddDbContext(IServiceCollection services, DbContextOptions dbContextOptions)
    {
        services.AddTransient(s =>
        {
            var contextProperties = s.GetRequiredService<Common.Services.IContextPropertiesProvider>();

            return new OrchestratorDbContext(contextProperties, dbContextOptions);
        });
    }

    /// <summary>
    /// Binds OrchestratorConfiguration for injection. AddOrchestrator reads the same section
    /// directly through GetConfig, so it does not depend on this call.
    /// </summary>
    public static void AddOrchestratorConfig(this IServiceCollection services, IConfiguration configuration)
    {
        services.AddConfig<OrchestratorConfiguration>(configuration);
    }
}
