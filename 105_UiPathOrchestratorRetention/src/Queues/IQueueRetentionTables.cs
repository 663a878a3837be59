using System.Data.Entity;
using UiPath.Orchestrator.Core.Model.Queues;
using UiPath.Orchestrator.DataAccess.Common.Abstractions;

namespace UiPath.Orchestrator.Retention.Queues;

/// <summary>
/// The tables the queue retention jobs read and write; the host's database context implements it.
/// </summary>
public interface IQueueRetentionTables
{
    /// <summary>
    /// The raw database, for the staging SQL.
    /// </summary>
    Database BackingDatabase { get; }

    IBulkOperationContext BulkOperations { get; }

    DbSet<UiQueueRetentionSetting> QueueRetentionSettings { get; }

    DbSet<UiQueueDefinition> QueueDefinitions { get; }

    DbSet<UiArchivableQueueItem> ArchivableQueueItems { get; }

    DbSet<UiDeletableQueueItem> DeletableQueueItems { get; }
}
