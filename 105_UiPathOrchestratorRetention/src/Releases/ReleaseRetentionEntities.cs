using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities;
using UiPath.Orchestrator.Core.Model;
using UiPath.Orchestrator.DataContracts;
using UiPath.Orchestrator.Retention.Abstractions;

namespace UiPath.Orchestrator.Retention.Releases;

/// <summary>
/// The retention setting of a process (Discriminator 'Release' in the RetentionSettings table).
/// </summary>
public class UiReleaseRetentionSetting : UiRetentionSetting
{
    public long ReleaseId { get; set; }

    public virtual UiRelease Release { get; set; }
}

/// <summary>
/// A deleted job's record, staged by the job deleter's query (DeletableJobs); Completed once the
/// job itself is deleted.
/// </summary>
[Table("DeletableJobs")]
public class UiDeletableJob : Entity<long>, IMustHaveTenant
{
    public DateTime Timestamp { get; set; }

    public int TenantId { get; set; }

    public long ReleaseId { get; set; }

    public long? RetentionSettingId { get; set; }

    public long JobId { get; set; }

    public Guid JobKey { get; set; }

    public string Reference { get; set; }

    public JobState State { get; set; }

    public DateTime? CreationTime { get; set; }

    public DateTime? StartTime { get; set; }

    public DateTime? EndTime { get; set; }

    public RetentionAction Action { get; set; }

    public string ExecutionMediaStorageLocation { get; set; }

    public RetentionStatus RetentionStatus { get; set; }
}
