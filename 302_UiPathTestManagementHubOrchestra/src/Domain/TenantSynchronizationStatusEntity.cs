/*
 * Maps the TenantSynchronizationStatus table, one row per tenant because TenantId is the key,
 * recording a batch execution key, the first test set execution with incomplete synchronization,
 * and an Invalidated flag.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.TestManagementHub.Common.Domain;

namespace UiPath.TestManagementHub.Orchestrator.Domain;

/// <summary>
/// Does not derive from BaseGuidEntity, so the [Key] on TenantId alone gives the row its identity.
/// </summary>
[Table("TenantSynchronizationStatus")]
public class TenantSynchronizationStatusEntity : ITenantAware
{
    [Column("BatchExecutionKey")]
    public Guid BatchExecutionKey { get; set; }

    [Column("FirstSynchronizationIncompleteTestSetExecutionId")]
    public long FirstSynchronizationIncompleteTestSetExecutionId { get; set; }

    [Column("Invalidated")]
    public bool Invalidated { get; set; }

    // Primary key
    [Key]
    [Column("TenantId")]
    public Guid TenantId { get; set; }
}
