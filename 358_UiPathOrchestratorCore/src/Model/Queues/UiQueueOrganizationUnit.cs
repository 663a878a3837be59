using Abp.Domain.Entities;

namespace UiPath.Orchestrator.Core.Model.Queues;

/// <summary>
/// A queue's membership in a folder.
/// </summary>
public class UiQueueOrganizationUnit : Entity<long>
{
    public long QueueDefinitionId { get; set; }

    public long OrganizationUnitId { get; set; }
}
