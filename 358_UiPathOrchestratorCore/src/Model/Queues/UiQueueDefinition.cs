using Abp.Domain.Entities.Auditing;

namespace UiPath.Orchestrator.Core.Model.Queues;

/// <summary>
/// A queue: the definition its items belong to.
/// </summary>
public class UiQueueDefinition : FullAuditedEntity<long>
{
}
