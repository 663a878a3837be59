/*
 * Payload for a clone task: name, source, project and tenant ids, correlation id and typed
 * includes.
 */
namespace UiPath.TestManagementHub.Common.BackgroundTasks;

public class CloneBackgroundTaskArgs<T> where T : class
{
    public string Name { get; set; }

    public Guid SourceId { get; set; }

    public Guid ProjectId { get; set; }

    public Guid TenantId { get; set; }

    public T Includes { get; set; }

    public Guid CorrelationId { get; set; }
}
