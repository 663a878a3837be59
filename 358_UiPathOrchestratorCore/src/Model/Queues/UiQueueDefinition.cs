using Abp.Domain.Entities.Auditing;

namespace UiPath.Orchestrator.Core.Model.Queues;

/// <summary>
/// A queue: the definition its items belong to.
/// </summary>
public class UiQueueDefinition : FullAuditedEntity<long>
{
    public Guid Key { get; set; }

    public string Name { get; set; }

    public bool Encrypted { get; set; }

    public bool EnforceUniqueReference { get; set; }

    public long? OrganizationUnitId { get; set; }
}
