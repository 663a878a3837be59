using System.Data.Entity;
using UiPath.Orchestrator.Core.Model;
using UiPath.Orchestrator.DataAccess.Common.Abstractions;
using UiPath.Orchestrator.Retention.Orchestrator.Retention.Core.Releases.Models;

namespace UiPath.Orchestrator.Retention.Releases;

/// <summary>
/// The tables the process retention jobs read and write; the host's database context implements
/// it.
/// </summary>
public interface IReleaseRetentionTables
{
    /// <summary>
    /// The raw database, for the staging SQL.
    /// </summary>
    Database BackingDatabase { get; }

    IBulkOperationContext BulkOperations { get; }

    DbSet<UiReleaseRetentionSetting> ReleaseRetentionSettings { get; }

    DbSet<UiRelease> Releases { get; }

    DbSet<UiArchivableJob> ArchivableJobs { get; }

    DbSet<UiDeletableJob> DeletableJobs { get; }
}
