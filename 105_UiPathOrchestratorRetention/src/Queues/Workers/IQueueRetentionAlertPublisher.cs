/*
 * Publishes an alert about a retention action on a queue in a tenant and returns a bool.
 */
namespace UiPath.Orchestrator.Retention.Queues.Workers;

internal interface IQueueRetentionAlertPublisher
{
    Task<bool> PublishAlertAsync(int tenantId, long queueDefinitionId, RetentionAction action);
}
