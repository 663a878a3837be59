using UiPath.Orchestrator.Core.Audit;
using UiPath.Orchestrator.Core.Model.Blobs;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.Retention.Abstractions;

/// <summary>
/// Writes a retention run's steps into the audit of the current unit of work: the archive written
/// (with its path), the source items cleaned up, the items deleted; each as a Delete of the
/// resource's retention, with the action, period and path among its values. Nothing is written
/// when no auditor is current.
/// </summary>
public abstract class BaseRetentionAuditor<TSetting>
    where TSetting : UiRetentionSetting
{
    private readonly IAuditorProvider _auditorProvider;

    protected BaseRetentionAuditor(IAuditorProvider auditorProvider)
    {
        _auditorProvider = auditorProvider;
    }

    /// <summary>
    /// The audited entity's name (e.g. QueueRetention).
    /// </summary>
    protected abstract string EntityName { get; }

    protected abstract long GetResourceId(TSetting retention);

    public Task AuditArchivingAsync(TSetting retention, BlobFilePath path) => AuditAsync(retention, "Archive", path);

    public Task AuditCleanupAsync(TSetting retention) => AuditAsync(retention, "Cleanup", null);

    public Task AuditDeletionAsync(TSetting retention) => AuditAsync(retention, "Delete", null);

    private Task AuditAsync(TSetting retention, string step, BlobFilePath path)
    {
        var auditor = _auditorProvider.Current;
        if (auditor != null)
        {
            var entry = AuditorEntry.Create(EntityName, GetResourceId(retention), retention.TenantId);
            entry.Action = AuditAction.Delete;
            entry.IsPrimary = true;
            entry.Values["Step"] = step;
            entry.Values["Action"] = retention.Action.ToString();
            entry.Values["Period"] = retention.Period;
            entry.Values["Path"] = path?.ToString();
            auditor.InsertEntry(entry);
        }

        return Task.CompletedTask;
    }
}
