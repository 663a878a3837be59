using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities;
using UiPath.Orchestrator.DataContracts;
using UiPath.Orchestrator.Retention.Abstractions;

namespace UiPath.Orchestrator.Retention.Orchestrator.Retention.Core.Releases.Models;

/// <summary>
/// A job staged for archiving (ArchivableJobs), with its history built from its events; Completed
/// once the job itself is deleted.
/// </summary>
[Table("ArchivableJobs")]
public class UiArchivableJob : Entity<long>, IMustHaveTenant
{
    public DateTime Timestamp { get; set; }

    public int TenantId { get; set; }

    public long ReleaseId { get; set; }

    public long? RetentionSettingId { get; set; }

    public long JobId { get; set; }

    public Guid JobKey { get; set; }

    public string Reference { get; set; }

    public JobState State { get; set; }

    public string History { get; set; }

    public DateTime? CreationTime { get; set; }

    public DateTime? StartTime { get; set; }

    public DateTime? EndTime { get; set; }

    public string ExecutionMediaStorageLocation { get; set; }

    public RetentionStatus RetentionStatus { get; set; }
}
