using Abp.Domain.Entities;

namespace UiPath.Orchestrator.Core.Model.Queues;

/// <summary>
/// Base of the queue processing records (the staged ones and the older ones).
/// </summary>
public abstract class UiQueueProcessingRecordBase : Entity<long>
{
}
