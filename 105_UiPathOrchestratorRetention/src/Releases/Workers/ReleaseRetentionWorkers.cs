using System.Data.Entity;
using Abp.Notifications;
using UiPath.Orchestrator.Core.Alerts;
using UiPath.Orchestrator.Core.Audit;
using UiPath.Orchestrator.Core.Services.OrganizationUnits;
using UiPath.Orchestrator.Retention.Abstractions;

namespace UiPath.Orchestrator.Retention.Releases.Workers;

/// <summary>
/// Audits the retention steps of a process.
/// </summary>
public class ReleaseRetentionAuditor : BaseRetentionAuditor<UiReleaseRetentionSetting>
{
    public ReleaseRetentionAuditor(IAuditorProvider auditorProvider)
        : base(auditorProvider)
    {
    }

    protected override string EntityName => "ReleaseRetention";

    protected override long GetResourceId(UiReleaseRetentionSetting retention) => retention.ReleaseId;
}

/// <summary>
/// The data of the alert that retention failed for a process.
/// </summary>
public class ReleaseRetentionAlert : NotificationData
{
    public long ReleaseId { get; set; }

    public string ReleaseName { get; set; }

    public string FolderFullyQualifiedName { get; set; }

    public RetentionAction RetentionAction { get; set; }

    public string Message { get; set; }
}

/// <summary>
/// Alerts the tenant that retention failed for a process: its name and folder, the action and the
/// failure's text.
/// </summary>
public class ReleaseRetentionAlertPublisher : IRetentionAlertPublisher
{
    private readonly IReleaseRetentionTables _database;
    private readonly IOrganizationUnitCache _organizationUnitCache;
    private readonly INotificationPublisher _notificationPublisher;

    public ReleaseRetentionAlertPublisher(IReleaseRetentionTables database, IOrganizationUnitCache organizationUnitCache, INotificationPublisher notificationPublisher)
    {
        _database = database;
        _organizationUnitCache = organizationUnitCache;
        _notificationPublisher = notificationPublisher;
    }

    public async Task<bool> PublishAlertAsync(int tenantId, long releaseId, RetentionAction action, string message)
    {
        var release = await _database.Releases.AsNoTracking().FirstOrDefaultAsync(x => x.Id == releaseId);
        if (release == null)
        {
            return false;
        }

        var folder = release.OrganizationUnitId is long folderId
            ? (await _organizationUnitCache.GetAsync(new[] { folderId })).FirstOrDefault()
            : null;

        await _notificationPublisher.PublishAsync(
            NotificationNames.ReleaseRetentionFailed,
            new ReleaseRetentionAlert
            {
                ReleaseId = releaseId,
                ReleaseName = release.Name,
                FolderFullyQualifiedName = folder?.FullyQualifiedName,
                RetentionAction = action,
                Message = message,
            },
            severity: NotificationSeverity.Error,
            tenantIds: new int?[] { tenantId });
        return true;
    }
}
