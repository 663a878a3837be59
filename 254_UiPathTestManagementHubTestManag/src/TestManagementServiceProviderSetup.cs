/*
 * Registers the test management module's services with the dependency injection container and its
 * mapping profiles with an AutoMapper configuration. AddTestManagement is the main entry point. It
 * chains the service, facade and provider registrations, then the event handlers and process
 * managers, and then calls the scheduler registration and the private clean-up registration.
 * AddDbContext is a separate step because it needs DbContextOptions from the caller.
 * AddMappingProfiles works on a mapper configuration rather than on the container. Nothing is
 * resolved during registration; instances are built later, when the container is asked for them.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.Services.Impl;
using UiPath.TestManagementHub.Connectors.ConnectorContract.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Abstractions.Processors;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Abstractions.Services;
using UiPath.TestManagementHub.TestManagement.Abstractions.Settings;
using UiPath.TestManagementHub.TestManagement.BackgroundTasks;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Handlers;
using UiPath.TestManagementHub.TestManagement.Mapping;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.TestManagement.ProcessManagers;
using UiPath.TestManagementHub.TestManagement.Processors;
using UiPath.TestManagementHub.TestManagement.Services;
using UiPath.TestManagementHub.TestManagement.Services.Impl;
using UiPath.TestManagementHub.WebApiCommon.Maintenance;
using UiPath.TestManagementHub.WebApiCommon.Maintenance.BackgroundTasks;
using UiPath.TestManagementHub.WebApiCommon.Service;
using UiPath.TestManagementHub.WebApiCommon.Service.Impl;
using ITestCaseLogService = UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces.ITestCaseLogService;

namespace UiPath.TestManagementHub.TestManagement;

/// <summary>
/// Groups the module's start-up registrations as extension methods on IServiceCollection, plus one
/// helper for AutoMapper configuration, and holds no state of its own.
/// </summary>
public static class TestManagementServiceProviderSetup
{
    /// <summary>
    /// Extension method meant to run once at start-up. Calling it twice would add every
    /// registration twice, and a single-service resolution would then return the last registration
    /// of each interface.
    /// </summary>
    public static void AddTestManagement(this IServiceCollection services, IConfiguration configuration)
    {
        // Most services are transient, so each resolution creates a new instance. Where one class
        // backs two interfaces, such as TestCaseService for ITestCaseService and
        // ITestCaseQueryService, the two interfaces yield separate objects even within one scope.
        // DefectKPIFacade is scoped and is shared within a scope. Open generic registrations let
        // any closed IServiceProxy, IDbContextProvider or IServiceUtilities resolve to the
        // matching closed implementation. The hosted-service factory returns the registered
        // IMaintenanceStateCache singleton, so the host runs the same cache instance that
        // consumers read, not a second copy.
        services

            #region Services

            .AddTransient<IProjectPermissionService, ProjectPermissionService>()
            .AddTransient<ITenantPermissionService, TenantPermissionService>()
            .AddTransient<IProjectService, ProjectService>()
            .AddTransient<ITestCaseService, TestCaseService>()
            .AddTransient<ITestCaseQueryService, TestCaseService>()
            .AddTransient<ITestStepService, TestStepService>()
            .AddTransient<ITestStepSharedService, TestStepService>()
            .AddTransient<ITestStepLogService, TestStepLogService>()
            .AddTransient<ITestStepFacade, TestStepFacade>()
            .AddTransient<IRequirementService, RequirementService>()
            .AddTransient<ITestSetService, TestSetService>()
            .AddTransient<IProjectSettingsService, ProjectSettingsService>()
            .AddTransient<ITestExecutionFacade, TestExecutionFacade>()
            .AddTransient<ITestExecutionService, TestExecutionService>()
            .AddTransient<ITestExecutionAttachmentFacade, TestExecutionAttachmentFacade>()
            .AddTransient<ITestExecutionQueryService, TestExecutionService>()
            .AddTransient<ITestCaseLogService, TestCaseLogService>()
            .AddTransient<ITestCaseLogFacade, TestCaseLogFacade>()
            .AddTransient<ITestCaseLogQueryService, TestCaseLogService>()
            .AddTransient<ITestCaseLogAssertionService, TestCaseLogAssertionService>()
            .AddTransient<ITestCaseLogAttachmentFacade, TestCaseLogAttachmentFacade>()
            .AddTransient<ITestCaseLogArtifactsService, TestCaseLogArtifactsService>()
            .AddTransient<IRobotLogsService, RobotLogsService>()
            .AddTransient<IDefectService, DefectService>()
            .AddTransient<IDefectFacade, DefectFacade>()
            .AddTransient<IDefectAttachmentFacade, DefectAttachmentFacade>()
            .AddTransient<IDefectConnectorIntegrationFacade, DefectConnectorIntegrationFacade>()
            .AddTransient<IObjectLabelService, ObjectLabelService>()
            .AddTransient<IObjectLabelSharedService, ObjectLabelService>()
            .AddTransient<IConnectorService, ConnectorService>()
            .AddTransient<IConnectorFacade, ConnectorFacade>()
            .AddTransient<IConnectorModuleLoaderService, ConnectorModuleLoaderService>()
            .AddTransient<ICustomFieldDefinitionService, CustomFieldDefinitionService>()
            .AddTransient<ICustomFieldDefinitionValidationService, CustomFieldDefinitionValidationService>()
            .AddTransient<ICustomFieldValueService, CustomFieldValueService>()
            .AddTransient<IKPIService, KPIService>()
            .AddTransient<IRbacFacade, RbacFacade>()
            .AddTransient<ISettingService, SettingService>()
            .AddTransient<ISettingValidationService, SettingValidationService>()
            .AddSingleton<IInstallationDataSettingsProvider, InstallationDataSettingsProvider>()
            .AddTransient<IMaskingService, MaskingService>()
            .AddTransient<IConnectorCapabilityService, ConnectorCapabilityService>()
            .AddTransient(typeof(IServiceProxy<>), typeof(ServiceProxy<>))
            .AddTransient<IValidationService, FluentValidationService>()
            .AddTransient<ITenantService, TenantService>()
            .AddTransient<ITenantInfoService, TenantService>()
            .AddTransient<ITenantProvisioningService, TenantProvisioningService>()
            .AddTransient<ISearchService, SqlServerSearchService>()
            .AddTransient<ITelemetryService, TelemetryService>()
            .AddTransient<ITenantDecommissionAuditService, TenantDecommissionAuditService>()
            .AddTransient<ITenantDecommissionService, TenantDecommissionService>()
            .AddTransient<IParameterService, ParameterService>()
            .AddTransient<IDbVersionService, DbVersionService>()
            .AddTransient<IMaintenanceService, MaintenanceService>()
            .AddTransient<IMaintenanceQueryService, MaintenanceService>()
            .AddTransient<ITestExecutionNotificationFacade, TestExecutionNotificationFacade>()
            .AddSingleton<IMaintenanceStateCache, MaintenanceStateCache>()
            .AddSingleton<IMaintenanceAwareBackgroundTaskExecutionFilter, MaintenanceBackgroundTaskExecutionFilter>()
            .AddHostedService<IMaintenanceStateCache>(sp => sp.GetRequiredService<IMaintenanceStateCache>())
            .AddTransient<ITenantMoveService, TenantMoveService>()
            .AddTransient<ITenantMoveStepService, TenantMoveStepService>()
            .AddTransient<IObjectFilterService, ObjectFilterService>()
            .AddTransient<IObjectsByLabelFilterProcessor<TestCaseEntity>, ObjectsByLabelFilterProcessor<TestCaseEntity>>()
            .AddTransient<IOverrideTestResultService, OverrideTestResultService>()
            .AddSingleton<ISearchQueryProvider, SqlServerSearchQueryProvider>()
            .AddScoped<IDefectKPIFacade, DefectKPIFacade>()
            .AddTransient(typeof(IDbContextProvider<>), typeof(DbContextProvider<>))
            .AddTransient(typeof(IServiceUtilities<>), typeof(ServiceUtilities<>))
            .AddSingleton<IProjectStatusProvider, ProjectStatusProvider>()
            #endregion

            .AddEventHandler<ConnectorRequirementHandler>()
            .AddEventHandler<TestExecutionDefectHandler>()
            .AddEventHandler<ConnectorProcessManager>()
            .AddEventHandler<TestCaseAutomationProcessManager>()
            .AddEventHandler<ConnectorTestCaseHandler>()
            .AddEventHandler<FinishExecutionHandler>()
            .AddEventHandler<CreateTestCaseLabelsProcessManager>()
            .AddEventHandler<ConnectorDefectHandler>()
            .AddEventHandler<TestCaseLogProcessManager>()
            .AddEventHandler<TestExecutionProcessManager>()
            .AddEventHandler<ExternalTestSetHandler>()
            .AddEventHandler<TestSetTestCaseProcessManager>()
            .AddEventHandler<TestExecutionNotificationProcessManager>()
            .AddEventHandler<TestExecutionNotificationEventHandler>()
            .AddEventHandler<TrackModificationProcessManager>()
            .AddEventHandler<TenantDecommissionEventHandler>()
        ;

        // The configuration argument is used only here, by the scheduler registration;
        // AddTestManagement itself reads nothing from it.
        services.AddCoreScheduler(configuration);
        // Registers the clean-up facade factory and the two clean-up facades through the private
        // extension defined below.
        services.AddCleanUpServices();
    }
    /// <summary>
    /// Not an extension method: the caller passes in the expression used while building its
    /// AutoMapper configuration. Each AddProfile call creates an instance of the profile type and
    /// adds its maps to that configuration.
    /// </summary>
    public static void AddMappingProfiles(IMapperConfigurationExpression mc)
    {
        mc.AddProfile<ProjectProfile>();
        mc.AddProfile<DefectProfile>();
        mc.AddProfile<TestCaseProfile>();
        mc.AddProfile<TestStepProfile>();
        mc.AddProfile<ProjectSettingsProfile>();
        mc.AddProfile<RequirementProfile>();
        mc.AddProfile<TestSetProfile>();
        mc.AddProfile<TestExecutionProfile>();
        mc.AddProfile<TestCaseLogProfile>();
        mc.AddProfile<TestCaseLogAssertionProfile>();
        mc.AddProfile<TestCaseProfile>();
        mc.AddProfile<ObjectLabelProfile>();
        mc.AddProfile<ConnectorProfile>();
        mc.AddProfile<CustomFieldDefinitionProfile>();
        mc.AddProfile<CustomFieldValueProfile>();
        mc.AddProfile<SettingProfile>();
        mc.AddProfile<TenantProfile>();
        mc.AddProfile<MaintenanceProfile>();
        mc.AddProfile<TenantMoveProfile>();
        mc.AddProfile<ProjectPermissionProfile>();
        mc.AddProfile<TestStepLogProfile>();
        mc.AddProfile<RobotLogsProfile>();
        mc.AddProfile<TenantDecommissionProfile>();
        mc.AddProfile<ObjectFilterProfile>();
        mc.AddProfile<RolesProfile>();
        mc.AddProfile<ParameterProfile>();
        mc.AddProfile<TenantPermissionProfile>();
        mc.AddProfile<OverrideTestResultsProfile>();
    }

    /// <summary>
    /// Registers TestManagementDbContext through a transient factory delegate, so every resolution
    /// gets a new context built from the caller's options and the resolving provider's
    /// IContextPropertiesProvider. It returns the collection so calls can be chained.
    /// </summary>
    public static IServiceCollection AddDbContext(this IServiceCollection services, DbContextOptions dbContextOptions)
    {
        // The service type is inferred from the delegate's return type, so the context can be
        // resolved only as TestManagementDbContext. The delegate runs on each resolution against
        // the resolving provider, so a scoped properties provider comes from the requesting scope.
        return services.AddTransient(s =>
        {
            // GetRequiredService throws InvalidOperationException if IContextPropertiesProvider is
            // not registered, so that registration must exist before the context is first
            // resolved.
            var connectionStringProvider = s.GetRequiredService<IContextPropertiesProvider>();
            // Every context created here receives the same DbContextOptions instance, captured
            // from the outer call.
            return new TestManagementDbContext(connectionStringProvider, dbContextOptions);
        });
    }

    /// <summary>
    /// Private, so it can only be reached from AddTestManagement.
    /// </summary>
    private static void AddCleanUpServices(this IServiceCollection services)
    {
        // The two clean-up facades are registered under their concrete classes rather than an
        // interface, so they can be resolved only by those class types, and each resolution gives
        // a new instance.
        services.AddTransient<ICleanUpFacadeFactory, CleanUpFacadeFactory>()
            .AddTransient<TestExecutionCleanupFacade>()
            .AddTransient<TestCaseCleanupFacade>();
    }
}
