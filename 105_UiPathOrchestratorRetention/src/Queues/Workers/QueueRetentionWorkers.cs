using System.Data.Entity;
using Abp.Notifications;
using UiPath.Orchestrator.Core.Alerts;
using UiPath.Orchestrator.Core.Audit;
using UiPath.Orchestrator.Core.Services.OrganizationUnits;
using UiPath.Orchestrator.Retention.Abstractions;

namespace UiPath.Orchestrator.Retention.Queues.Workers;

/// <summary>
/// Audits the retention steps of a queue.
/// </summary>
public class QueueRetentionAuditor : BaseRetentionAuditor<UiQueueRetentionSetting>, IQueueRetentionAuditor
{
    public QueueRetentionAuditor(IAuditorProvider auditorProvider)
        : base(auditorProvider)
    {
    }

    protected override string EntityName => "QueueRetention";

    protected override long GetResourceId(UiQueueRetentionSetting retention) => retention.QueueDefinitionId;

    Task IQueueRetentionAuditor.AuditDeletionAsync(UiDeletableQueueItem deletableItem)
        => AuditDeletionAsync(new UiQueueRetentionSetting { TenantId = deletableItem.TenantId, QueueDefinitionId = deletableItem.QueueDefinitionId, Action = deletableItem.Action });
}

/// <summary>
/// Alerts the tenant that retention failed for a queue: the queue's name and folder, the action and
/// the failure's text.
/// </summary>
public class QueueRetentionAlertPublisher : IRetentionAlertPublisher, IQueueRetentionAlertPublisher
{
    private readonly IQueueRetentionTables _database;
    private readonly IOrganizationUnitCache _organizationUnitCache;
    private readonly INotificationPublisher _notificationPublisher;

    public QueueRetentionAlertPublisher(IQueueRetentionTables database, IOrganizationUnitCache organizationUnitCache, INotificationPublisher notificationPublisher)
    {
        _database = database;
        _organizationUnitCache = organizationUnitCache;
        _notificationPublisher = notificationPublisher;
    }

    public Task<bool> PublishAlertAsync(int tenantId, long queueDefinitionId, RetentionAction action)
        => PublishAlertAsync(tenantId, queueDefinitionId, action, null);

    public async Task<bool> PublishAlertAsync(int tenantId, long queueDefinitionId, RetentionAction action, string message)
    {
        var queue = await _database.QueueDefinitions.AsNoTracking().FirstOrDefaultAsync(x => x.Id == queueDefinitionId);
        if (queue == null)
        {
            return false;
        }

        var folder = queue.OrganizationUnitId is long folderId
            ? (await _organizationUnitCache.GetAsync(new[] { folderId })).FirstOrDefault()
            : null;

        await _notificationPublisher.PublishAsync(
            NotificationNames.QueueRetentionFailed,
            new QueueRetentionAlert
            {
                QueueDefinitionId = queueDefinitionId,
                QueueDefinitionName = queue.Name,
                FolderFullyQualifiedName = folder?.FullyQualifiedName,
                RetentionAction = action,
                Message = message,
            },
            severity: NotificationSeverity.Error,
            tenantIds: new int?[] { tenantId });
        return true;
    }
}
