/*
 * Runs one sweep that deletes expired project-migration attachments across all tenants as a
 * background task. ExecuteAsync passes the task, the scope factory, the synchronizer factory, a
 * context setup that turns off tenant filtering, and the work delegate to
 * BackgroundTaskResult.Ok.ExecuteAsync. The delegate hands the operation context accessor to
 * DeleteExpiredAttachmentsAsync. That method lists the expired attachments, then for each one
 * switches the context to that attachment's tenant and deletes it.
 * PurgeExpiredAttachmentsSchedulerServiceInterceptor enqueues the next sweep once a run of this
 * handler reaches a final status.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.Transactions;
using UiPath.TestManagementHub.Common.BackgroundTasks;
using UiPath.TestManagementHub.Common.Synchronization;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Commands;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon;

namespace UiPath.TestManagementHub.ProjectMigration.BackgroundTasks;

[BackgroundTaskHandler(HandlerName)]
public class PurgeExpiredAttachmentsSchedulerService : IBackgroundTaskHandler<PurgeExpiredAttachmentsSchedulerServiceTaskArgs, ProjectMigrationBackgroundTask>
{
    /// <summary>
    /// Used both in the attribute above and by PurgeExpiredAttachmentsSchedulerServiceInterceptor
    /// to recognise finished runs of this handler, so renaming it changes both together.
    /// </summary>
    public const string HandlerName = $"PurgeExpiredAttachmentsSchedulerService";
    public static readonly Guid BackgroundTaskCorrelationId = new("320F8C67-3476-4E9C-9642-96FB187A923A");
    private readonly ISynchronizerFactory _synchronizerFactory;
    private readonly ILogger<PurgeExpiredAttachmentsSchedulerService> _logger;
    private readonly IServiceScopeFactory _serviceScopeFactory;
    private readonly IProjectMigrationAttachmentService _projectMigrationAttachmentService;

    public PurgeExpiredAttachmentsSchedulerService(
        ISynchronizerFactory synchronizerFactory,
        ILogger<PurgeExpiredAttachmentsSchedulerService> logger,
        IServiceScopeFactory serviceScopeFactory,
        IProjectMigrationAttachmentService projectMigrationAttachmentService)
    {
        _synchronizerFactory = synchronizerFactory;
        _logger = logger;
        _serviceScopeFactory = serviceScopeFactory;
        _projectMigrationAttachmentService = projectMigrationAttachmentService;
    }

    public Task<BackgroundTaskResult> ExecuteAsync(PurgeExpiredAttachmentsSchedulerServiceTaskArgs args, ProjectMigrationBackgroundTask backgroundTask, CancellationToken ct = default)
    {
        return BackgroundTaskResult.Ok.ExecuteAsync(
            backgroundTask,
            _serviceScopeFactory,
            _synchronizerFactory,
            ctx => ctx.WithTenantFilteringDisabled(), //  We need to disable tenancy for getting all projects from all tenacies
            operationContextAccessor => async ct1 =>
            {
                await DeleteExpiredAttachmentsAsync(operationContextAccessor);
            },
            ct);
    }

    private async Task DeleteExpiredAttachmentsAsync(IOperationContextAccessor operationContextAccessor)
    {
        IEnumerable<ProjectMigrationAttachmentDto> expiredAttachments = await _projectMigrationAttachmentService.GetExpiredAttachmentsAsync();
        foreach (var expiredAttachment in expiredAttachments)
        {
            // The listing ran with tenant filtering off, so each attachment's own tenant is set on
            // the context before its delete. The same context object is reused, so each iteration
            // overwrites the tenant set by the previous one.
            operationContextAccessor.OperationContext.WithTenant(expiredAttachment.TenantId, null);
            try
            {
                await _projectMigrationAttachmentService.DeleteAsync(new DeleteProjectMigrationAttachment 
                {
                    Id = expiredAttachment.Id 
                });
            }
            catch (Exception ex)
            {
                // A failed delete is logged and skipped, so the remaining attachments are still
                // processed and the exception does not leave this method.
                _logger.LogError(ex, "Error in deleting expired attachment. {AttachmentDetails}.", expiredAttachment.ToString());
            }
        }
    }
}
