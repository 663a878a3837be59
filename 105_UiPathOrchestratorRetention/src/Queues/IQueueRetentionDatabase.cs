/*
 * Data access for queue retention: entity sets for retention settings, queues, queue items and
 * buckets with their organization unit links, sets of archivable and deletable items, plus the
 * underlying database and bulk operations.
 */
using System.Data.Entity;
using UiPath.Orchestrator.Core.Model.Blobs;
using UiPath.Orchestrator.Core.Model.Queues;
using UiPath.Orchestrator.DataAccess.Common.Abstractions;

namespace UiPath.Orchestrator.Retention.Queues;

public interface IQueueRetentionDatabase
{
    /// <summary>
    /// Gives access to the Entity Framework 6 Database object, for example for SQL commands and
    /// transactions.
    /// </summary>
    Database BackingDatabase { get; }

    IBulkOperationContext BulkOperations { get; }

    DbSet<UiQueueRetentionSetting> QueueRetentionSettings { get; }

    DbSet<UiQueueDefinition> QueueDefinitions { get; }

    DbSet<UiQueueOrganizationUnit> QueueOrganizationUnits { get; }

    DbSet<UiQueueItem> QueueItems { get; }

    DbSet<UiBucket> Buckets { get; }

    DbSet<UiBucketOrganizationUnit> BucketOrganizationUnits { get; }

    DbSet<UiArchivableQueueItem> ArchivableQueueItems { get; }

    DbSet<UiDeletableQueueItem> DeletableQueueItems { get; }
}
