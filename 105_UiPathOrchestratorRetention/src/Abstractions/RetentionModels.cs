using System.Collections.Generic;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using UiPath.Orchestrator.Core.Model.Blobs;

namespace UiPath.Orchestrator.Retention.Abstractions;

/// <summary>
/// A stored retention setting of one resource (a queue or a process): what happens to its finished
/// items (Delete or Archive), after how many days (none: the policy's default), and the bucket an
/// archive goes to.
/// </summary>
public abstract class UiRetentionSetting : FullAuditedEntity<long>, IMustHaveTenant
{
    public int TenantId { get; set; }

    public RetentionAction Action { get; set; }

    public int? Period { get; set; }

    public long? BucketId { get; set; }

    public virtual UiBucket Bucket { get; set; }
}

/// <summary>
/// The base of the rows of a retention export.
/// </summary>
public abstract class BaseRetentionPolicyModel
{
}

/// <summary>
/// A staged row's progress: Pending until its source rows are deleted, then Completed.
/// </summary>
public enum RetentionStatus
{
    Pending = 0,
    Completed = 1,
}

/// <summary>
/// A resource (queue or process) of a tenant that has staged rows.
/// </summary>
public class ResourceIdentifier
{
    public int TenantId { get; set; }

    public long ResourceId { get; set; }
}

/// <summary>
/// The resources (queue or process ids) one retention task works through, in order.
/// </summary>
public class RetentionPolicyTaskArgs
{
    public IEnumerable<long> ResourceIds { get; set; }
}

/// <summary>
/// A retention job that stages items for archiving.
/// </summary>
public interface IArchiver : IRetentionJob
{
}

/// <summary>
/// A retention job that stages items for deletion.
/// </summary>
public interface IDeleter : IRetentionJob
{
}
