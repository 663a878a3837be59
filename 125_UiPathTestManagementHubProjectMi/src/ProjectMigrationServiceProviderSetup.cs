/*
 * Registers the project-migration feature in the dependency-injection container: request
 * validators, migration processors, generic import/export utilities, logging and job services, an
 * EF Core context factory, an AutoMapper profile and background-task scheduling.
 * AddProjectMigration is the main entry point and calls the private AddProjectMigrationScheduler
 * before registering everything else. AddDbContext and AddMappingProfiles are separate, so the
 * host has to call them itself. Registrations are transient unless noted, so each resolution
 * builds a new instance. The exceptions are the scheduler's task initializer and interceptors
 * (singletons) and the task handlers (scoped).
 */
using AutoMapper;
using FluentValidation;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using UiPath.Scheduler.AspNetCore.Extensions;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.BackgroundTasks;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.MigrationProcessorInterfaces;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.RequestModels;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.ProjectMigration.BackgroundTasks;
using UiPath.TestManagementHub.ProjectMigration.Mappings;
using UiPath.TestManagementHub.ProjectMigration.MigrationProcessors.Export;
using UiPath.TestManagementHub.ProjectMigration.MigrationProcessors.Import;
using UiPath.TestManagementHub.ProjectMigration.Persistence;
using UiPath.TestManagementHub.ProjectMigration.Services;
using UiPath.TestManagementHub.ProjectMigration.Shared.Utilities;
using UiPath.TestManagementHub.ProjectMigration.Validators;
using UiPath.TestManagementHub.WebApiCommon.Extensions;

namespace UiPath.TestManagementHub.ProjectMigration;

/// <summary>
/// Static so its extension methods can hang off IServiceCollection; it holds no state of its own.
/// </summary>
public static class ProjectMigrationServiceProviderSetup
{
    /// <summary>
    /// Every registration in the chain below is transient, so each injection point gets its own
    /// processor, validator or service and nothing is shared between jobs through these objects.
    /// </summary>
    public static void AddProjectMigration(this IServiceCollection services,
        IConfiguration configuration)
    {
        // Sets up the scheduler, its task handlers and its interceptors; reading the configuration
        // here means a missing database section surfaces when this method is called.
        services.AddProjectMigrationScheduler(configuration);

        services
            .AddTransient<IValidator<CreateProjectExportJobRequest>, CreateProjectExportJobValidator>()
            .AddTransient<IValidator<CreateProjectImportJobRequest>, CreateProjectImportJobValidator>()
            .AddTransient<IValidator<CreateProjectMigrationAttachmentRequest>,
                CreateProjectMigrationAttachmentValidator>()
            .AddTransient<IProjectMigrationSchemaService, ProjectMigrationSchemaService>()
            .AddTransient<IProjectMigrationProcessor<ExportRequirementTestCaseAssignmentsProcessor>,
                ExportRequirementTestCaseAssignmentsProcessor>()
            .AddTransient<IProjectMigrationProcessor<ExportTestSetTestCaseAssignmentsProcessor>,
                ExportTestSetTestCaseAssignmentsProcessor>()
            .AddTransient<IProjectMigrationProcessor<ExportAttachmentsProcessor>, ExportAttachmentsProcessor>()
            .AddTransient<IProjectMigrationProcessor<MigrationProcessors.Export.DeleteTempFilesProcessor>,
                MigrationProcessors.Export.DeleteTempFilesProcessor>()
            .AddTransient<IProjectMigrationProcessor<ObjectMigrationLogSummaryProcessor>,
                ObjectMigrationLogSummaryProcessor>()
            .AddTransient<IProjectMigrationProcessor<ExportSendEmailProcessor>,
                ExportSendEmailProcessor>()
            .AddTransient<IProjectMigrationProcessor<ExportCustomFieldValuesProcessor>,
                ExportCustomFieldValuesProcessor>()
            .AddTransient<IProjectMigrationProcessor<ExportManifestProcessor>, ExportManifestProcessor>()
            .AddTransient<IProjectMigrationProcessor<ExportObjectLabelsProcessor>, ExportObjectLabelsProcessor>()
            .AddTransient<IProjectMigrationProcessor<ExportRequirementsProcessor>, ExportRequirementsProcessor>()
            .AddTransient<IProjectMigrationProcessor<ExportTestSetsProcessor>, ExportTestSetsProcessor>()
            .AddTransient<IProjectMigrationProcessor<ExportNotificationProcessor>, ExportNotificationProcessor>()
            .AddTransient<IProjectMigrationProcessor<UpdateMigrationJobProcessor>, UpdateMigrationJobProcessor>()
            .AddTransient<IProjectMigrationProcessor<ExportProjectPackageProcessor>, ExportProjectPackageProcessor>()
            .AddTransient<IProjectMigrationProcessor<ExportTestStepsProcessor>, ExportTestStepsProcessor>()
            .AddTransient<IProjectMigrationProcessor<ExportTestCasesProcessor>, ExportTestCasesProcessor>()
            .AddTransient<IProjectMigrationProcessor<ImportNotificationProcessor>, ImportNotificationProcessor>()
            .AddTransient<IProjectMigrationProcessor<ImportCustomFieldValueProcessor>, ImportCustomFieldValueProcessor>()
            .AddTransient<IProjectMigrationProcessor<ImportTestExecutionReportProcessor>, ImportTestExecutionReportProcessor>()
            .AddTransient<IProjectMigrationProcessor<UpdateProjectProcessor>, UpdateProjectProcessor>()
            .AddTransient<IProjectMigrationProcessor<DeleteObjectMigrationLogProcessor>, DeleteObjectMigrationLogProcessor>()
            .AddTransient<IProjectMigrationProcessor<DeleteMigrationStepLogProcessor>, DeleteMigrationStepLogProcessor>()
            .AddTransient<IProjectMigrationProcessor<DeleteCacheProcessor>, DeleteCacheProcessor>()
            .AddTransient<IProjectMigrationProcessor<DeleteAttachmentProcessor>, DeleteAttachmentProcessor>()
            .AddTransient<IProjectMigrationProcessor<ObjectMigrationLogExportProcessor>, ObjectMigrationLogExportProcessor>()
            .AddTransient<IProjectMigrationProcessor<ProjectMigrationStepLogExportProcessor>, ProjectMigrationStepLogExportProcessor>()
            .AddTransient<IProjectMigrationProcessor<ImportDefectProcessor>, ImportDefectProcessor>()
            .AddTransient<IProjectMigrationProcessor<ImportAttachmentProcessor>, ImportAttachmentProcessor>()
            .AddTransient<IProjectMigrationProcessor<ImportTestStepLogProcessor>, ImportTestStepLogProcessor>()
            .AddTransient<IProjectMigrationProcessor<ImportTestCaseLogProcessor>, ImportTestCaseLogProcessor>()
            .AddTransient<IProjectMigrationProcessor<ImportTestExecutionProcessor>, ImportTestExecutionProcessor>()
            .AddTransient<IProjectMigrationProcessor<ImportTestSetTestCaseAssignmentProcessor>, ImportTestSetTestCaseAssignmentProcessor>()
            .AddTransient<IProjectMigrationProcessor<ImportRequirementTestCaseAssignmentProcessor>, ImportRequirementTestCaseAssignmentProcessor>()
            .AddTransient<IProjectMigrationProcessor<ImportTestStepProcessor>, ImportTestStepProcessor>()
            .AddTransient<IProjectMigrationProcessor<ImportObjectLabelProcessor>, ImportObjectLabelProcessor>()
            .AddTransient<IProjectMigrationProcessor<ImportRequirementProcessor>, ImportRequirementProcessor>()
            .AddTransient<IProjectMigrationProcessor<ImportTestSetProcessor>, ImportTestSetProcessor>()
            .AddTransient<IProjectMigrationProcessor<ImportTestCaseProcessor>, ImportTestCaseProcessor>()
            .AddTransient<IProjectMigrationProcessor<ImportPackageProcessor>, ImportPackageProcessor>()
            .AddTransient<IProjectMigrationProcessor<MigrationProcessors.Import.DeleteTempFilesProcessor>,
                MigrationProcessors.Import.DeleteTempFilesProcessor>()
            .AddTransient(typeof(IProjectImportUtilities<>), typeof(ProjectImportUtilities<>))
            .AddTransient(typeof(IProjectExportUtilities<>), typeof(ProjectExportUtilities<>))
            .AddTransient<IObjectMigrationLogService, ObjectMigrationLogService>()
            .AddTransient<IProjectMigrationStepLogService, ProjectMigrationStepLogService>()
            .AddTransient<IProjectMigrationAttachmentService, ProjectMigrationAttachmentService>()
            .AddTransient<IProjectMigrationJobService, ProjectMigrationJobService>();
    }

    /// <summary>
    /// The context is built by a factory rather than the standard AddDbContext helper because
    /// ProjectMigrationDbContext needs an IContextPropertiesProvider from the container. The same
    /// dbContextOptions instance is captured and reused for every context created.
    /// </summary>
    public static IServiceCollection AddDbContext(
        this IServiceCollection services, DbContextOptions dbContextOptions)
    {
        // Transient: each consumer gets its own context, and the container disposes it with the
        // owning scope if it implements IDisposable.
        return services.AddTransient(s =>
        {
            // GetRequiredService throws InvalidOperationException when no
            // IContextPropertiesProvider is registered, so resolving the context fails rather than
            // receiving null.
            var contextPropertiesProvider = s.GetRequiredService<IContextPropertiesProvider>();
            return new ProjectMigrationDbContext(contextPropertiesProvider, dbContextOptions);
        });
    }

    /// <summary>
    /// Not an extension method. Its signature matches Action&lt;IMapperConfigurationExpression&gt;,
    /// so it can be passed directly as an AutoMapper configuration callback.
    /// </summary>
    public static void AddMappingProfiles(IMapperConfigurationExpression mc)
    {
        mc.AddProfile<ProjectMigrationProfile>();
    }

    /// <summary>
    /// Wires the background-task scheduler for migration jobs: one initializer, one task service
    /// bound to the TestManagementHub database, six scoped handlers and three interceptors.
    /// </summary>
    private static IServiceCollection AddProjectMigrationScheduler(this IServiceCollection services,
        IConfiguration configuration)
    {
        // A singleton, so one initializer instance lives for the whole application.
        services
            .AddSingleton<IBackgroundTaskInitializer, ProjectMigrationTaskInitializer>();
        
        // The task service stores its tasks in the same database the TestManagementHub connection
        // string points to.
        var connectionString = configuration.GetConfig<DatabaseConfiguration>().ConnectionStrings.TestManagementHub;

        services.AddScheduler(scheduler =>
        {
            // The two string arguments are passed to the scheduler library exactly as written.
            // Changing them changes where this task service keeps or looks up its tasks, so
            // existing queued tasks would no longer match.
            scheduler.AddTaskService<ProjectMigrationBackgroundTask>(connectionString, "BackgroundTasks", "tmprojectmigration");
            // Scoped handlers share one instance per DI scope, so scoped dependencies such as a
            // DbContext can be injected into them.
            scheduler.AddTaskHandler<ProjectImportBackgroundTaskHandler>(ServiceLifetime.Scoped);
            scheduler.AddTaskHandler<ProjectExportBackgroundTaskHandler>(ServiceLifetime.Scoped);
            scheduler.AddTaskHandler<PurgeTempDataTaskHandler>(ServiceLifetime.Scoped);
            scheduler.AddTaskHandler<ProjectMigrationTaskSchedulerService>(ServiceLifetime.Scoped);
            scheduler.AddTaskHandler<PurgeTempDataSchedulerService>(ServiceLifetime.Scoped);
            scheduler.AddTaskHandler<PurgeExpiredAttachmentsSchedulerService>(ServiceLifetime.Scoped);
        });

        // Three implementations are registered under the same interceptor service type. Resolving
        // IEnumerable of that type returns all three in this order, while resolving a single
        // instance returns only the last one registered.
        services
            .AddSingleton<IBackgroundTaskInterceptor<ProjectMigrationBackgroundTask>, PurgeTempDataSchedulerServiceInterceptor>();
        services
            .AddSingleton<IBackgroundTaskInterceptor<ProjectMigrationBackgroundTask>, ProjectMigrationTaskSchedulerServiceInterceptor>();
        services
            .AddSingleton<IBackgroundTaskInterceptor<ProjectMigrationBackgroundTask>, PurgeExpiredAttachmentsSchedulerServiceInterceptor>();
        
        // Returned so calls can be chained, although AddProjectMigration ignores the result.
        return services;
    }
}
