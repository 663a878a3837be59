/*
 * Sends the user notification at the end of a project export. Process first marks the migration
 * job as running. It then builds a redirect URL and message parameters from the job and the shared
 * background task context, and publishes the notification on a "completed" or "failed" topic. When
 * the context reports no error, the URL points at the export package download; otherwise it points
 * at the job's relative URL. Any exception while building or publishing is logged and not
 * rethrown, so Process returns normally even if no notification went out.
 */
using System.Globalization;
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.Notification.Abstractions.Commands;
using UiPath.TestManagementHub.Notification.Abstractions.Services;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Commands;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.MigrationProcessorInterfaces;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.UserManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.UserManagement.Services;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.ProjectMigration.MigrationProcessors.Export;

public class ExportNotificationProcessor : ExportProcessorBase<ExportNotificationProcessor>, IProjectMigrationProcessor<ExportNotificationProcessor>
{
    private readonly INotificationService _notificationService;
    private readonly IApplicationRoutingService _applicationRoutingService;
    private readonly IUserAuthService _userAuthService;

    public ExportNotificationProcessor(IProjectExportUtilities<ExportNotificationProcessor> exportUtilities, INotificationService notificationService, IApplicationRoutingService applicationRoutingService, IUserAuthService userAuthService) : base(exportUtilities)
    {
        _notificationService = notificationService;
        _applicationRoutingService = applicationRoutingService;
        _userAuthService = userAuthService;
    }

    protected override string MigrationStepName => $"ExportNotificationProcessor";

    public async Task Process(ProjectMigrationJobDto migrationJob, ProjectMigrationBackgroundTaskContext migrationTaskContext)
    {
        Logger.LogInformation("{MigrationStepName} started.", MigrationStepName);

        // The status update sits outside the try block, so a failure here propagates to the
        // caller, unlike failures while sending.
        await ProjectMigrationJobService.UpdateJobAsync(new UpdateProjectMigrationJob { Id = migrationJob.Id, Status = MigrationJobStatus.Running });

        try
        {
            await SendNotificationAsync(migrationJob, migrationTaskContext);
        }
        catch (Exception ex)
        {
            // The exception is logged with its details and swallowed, so the caller cannot tell
            // from Process whether the notification was published.
            Logger.LogError("Error in {MigrationStepName}: {ExceptionDetails}", MigrationStepName, ex.GetDetails());
        }

        Logger.LogInformation("{MigrationStepName} finished.", MigrationStepName);
    }

    private async Task SendNotificationAsync(ProjectMigrationJobDto migrationJob, ProjectMigrationBackgroundTaskContext migrationTaskContext)
    {
        var redirectUrl = string.Empty; 

        // With no error, the link targets the package download, for example
        // "{TMRelativeUrl}/download?pid={projectId}&type=export&attid={attachmentId}", made
        // absolute by the routing service.
        if (!migrationTaskContext.IsError)
        {
            var projectId = migrationJob.ProjectId;
            // The null-forgiving Value expects the package attachment id to be set whenever
            // IsError is false; if it is null, Value throws and Process logs the exception.
            var attachmentId = migrationTaskContext.ExportedProjectPackageAttachmentId!.Value;
            var relativePath = $"{migrationJob.TMRelativeUrl}/download?pid={projectId}&type=export&attid={attachmentId}";
            redirectUrl = _applicationRoutingService.GetFrontendAbsoluteUrl(relativePath);
        }
        else
        {
            // On error there is no package to download, so the link goes to the job's relative URL
            // alone.
            redirectUrl = _applicationRoutingService.GetFrontendAbsoluteUrl(migrationJob.TMRelativeUrl);
        }

        // The named parameters fill the topic's message template while Message stays empty; the
        // expiry day count is formatted with invariant culture so its text does not depend on the
        // server locale.
        var messageProps = new Dictionary<string, string>
        {
            { "projectName", ProjectMigrationHelper.GetProjectNameForNotification(migrationTaskContext.Manifest.ProjectDetails) },
            { "expiryInDays", ProjectMigrationConfiguration.ProjectExportPackageExpiryInDays.ToString(CultureInfo.InvariantCulture) },
            { "userName", ProjectMigrationHelper.GetUserNameForNotification(await GetUserByIdAsync(migrationJob.CreatedBy)) },
            { "projectMigrationJobId", migrationJob.Id.ToString() },
            { "redirectUrl", redirectUrl }
        };

        // The URL is written back to the shared task context so the context carries it after this
        // step.
        migrationTaskContext.RedirectUrl = redirectUrl;

        // The scope is disposed when the method returns, so it outlives the publish call; it
        // supplies the operation context attached to the notification.
        using var scope = ServiceScopeFactory.CreateScope();

        var operationContextAccessor = scope.ServiceProvider.GetRequiredService<IOperationContextAccessor>();

        var sendNotification = new SendNotification
        {
            Priority = TMNotificationPriority.Medium,
            RedirectionUrl = redirectUrl,
            Message = string.Empty,
            TopicName = migrationTaskContext.IsError ? "ProjectMigration.Export.Failed" : "ProjectMigration.Export.Completed",
            MessageParam = messageProps,
        };
        sendNotification.WithOperationContext(operationContextAccessor.OperationContext);

        // The publish is wrapped in the retry helper with only the logger and no exception filter,
        // unlike the label fetch in the label export.
        await Retry.IfThrowsAsync(async () =>
        {
            await _notificationService.PublishNotificationAsync(sendNotification);
        }, Logger);
    }

    /// <summary>
    /// Looks up the job creator for the userName parameter; a lookup failure is logged and yields
    /// null instead of aborting the notification.
    /// </summary>
    private async Task<UserDto?> GetUserByIdAsync(Guid userId)
    {
        UserDto? user = null;
        try
        {
            user = await _userAuthService.GetUserByIdAsync(userId);
        }
        catch (Exception ex)
        {
            Logger.LogError("Error in {MigrationStepName}: {MethodName}() {ExceptionDetails}", MigrationStepName, nameof(GetUserByIdAsync), ex.GetDetails());
        }
        return user;
    }
}
