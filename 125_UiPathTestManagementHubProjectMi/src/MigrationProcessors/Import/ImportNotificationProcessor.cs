/*
 * Sends the closing notification of a project import, telling users whether the migration
 * completed or failed. Process marks the job in progress and calls SendNotificationAsync. That
 * method builds the message parameters and a link to the project dashboard, then publishes a
 * high-priority notification carrying the operation context resolved from a new service scope. Any
 * exception is logged and not rethrown, so a failed notification does not fail the job.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Notification.Abstractions.Services;
using UiPath.TestManagementHub.ProjectMigration.Abstractions;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Commands;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.MigrationProcessorInterfaces;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.ProjectMigration.MigrationProcessors.Import;

public class ImportNotificationProcessor : ImportObjectProcessorBase<ImportNotificationProcessor>, IProjectMigrationProcessor<ImportNotificationProcessor>
{
    private readonly INotificationService _notificationService;
    private readonly IApplicationRoutingService _applicationRoutingService;

    public ImportNotificationProcessor(
        IProjectImportUtilities<ImportNotificationProcessor> importUtilities,
        INotificationService notificationService,
        IApplicationRoutingService applicationRoutingService)
        : base(importUtilities)
    {
        _notificationService = notificationService;
        _applicationRoutingService = applicationRoutingService;
    }

    protected override string _migrationStepName => nameof(ImportNotificationProcessor);

    public async Task Process(ProjectMigrationJobDto migrationJob, ProjectMigrationBackgroundTaskContext migrationTaskContext)
    {
        _logger.LogInformation("{MigrationStepName} started.", _migrationStepName);
        // The job is marked InProgress before the notification is built, as in the other import
        // steps.
        await _projectMigrationJobService.UpdateJobAsync(new UpdateProjectMigrationJob
            { Id = migrationJob.Id, Status = MigrationJobStatus.InProgress });

        try
        {
            await SendNotificationAsync(migrationJob, migrationTaskContext);
        }
        catch (Exception ex)
        {
            // Unlike the import steps, the exception is not rethrown, so the finished message
            // below is still logged.
            _logger.LogError("Error in {MigrationStepName}: {ExceptionDetails}", _migrationStepName, ex.GetDetails(int.MaxValue));
        }

        _logger.LogInformation("{MigrationStepName} finished.", _migrationStepName);
    }

    private async Task SendNotificationAsync(ProjectMigrationJobDto migrationJob, ProjectMigrationBackgroundTaskContext migrationTaskContext)
    {
        // With project Name "Demo" and Prefix "DM", projectName becomes "Demo (DM)"; projectFile
        // is the package name.
        var messageProps = new Dictionary<string, string>
        {
            ["projectName"] = migrationJob.ProjectDetails.Name + " (" + migrationJob.ProjectDetails.Prefix + ")",
            ["projectFile"] = migrationJob.PackageName
        };

        // With TMRelativeUrl "tm" and Prefix "DM" the path is "tm/DM/dashboard?active=Documents",
        // which the routing service then turns into an absolute frontend URL.
        var relativePath = $"{migrationJob.TMRelativeUrl}/{migrationJob.ProjectDetails.Prefix}/dashboard?active=Documents";
        var redirectUrl = _applicationRoutingService!.GetFrontendAbsoluteUrl(relativePath);

        using var serviceScope = _serviceScopeFactory.CreateScope();
        // Resolved from the new scope; its operation context is attached to the command before
        // publishing.
        var operationContextAccessor = serviceScope.ServiceProvider.GetRequiredService<WebApiCommon.IOperationContextAccessor>();

        // Only the topic depends on the outcome: IsError on the task context selects the Failed
        // topic, otherwise Completed. Message stays empty and the values travel in MessageParam.
        var sendNotification = new UiPath.TestManagementHub.Notification.Abstractions.Commands.SendNotification
        {
            Priority = UiPath.TestManagementHub.Notification.Abstractions.Commands.TMNotificationPriority.High,
            RedirectionUrl = redirectUrl,
            Message = string.Empty,
            TopicName = migrationTaskContext.IsError ? "ProjectMigration.Import.Failed" : "ProjectMigration.Import.Completed",
            MessageParam = messageProps
        };

        sendNotification.WithOperationContext(operationContextAccessor.OperationContext);

        await _notificationService.PublishNotificationAsync(sendNotification);
    }
}
