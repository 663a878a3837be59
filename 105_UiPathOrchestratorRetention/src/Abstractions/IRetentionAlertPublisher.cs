namespace UiPath.Orchestrator.Retention.Abstractions;

/// <summary>
/// Alerts a tenant that retention failed for one of its resources; false when no alert was
/// published (the resource is gone).
/// </summary>
public interface IRetentionAlertPublisher
{
    Task<bool> PublishAlertAsync(int tenantId, long resourceId, RetentionAction action, string message);
}
