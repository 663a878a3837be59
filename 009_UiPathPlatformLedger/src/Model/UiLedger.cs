/*
 * Maps one ledger event row to the Ledger table, keyed by LedgerId. The cleanup SQL deletes these
 * rows by LedgerId, choosing them by CreationTime age. The string columns are capped at 256
 * characters, except CustomData, which has no cap.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using UiPath.Platform.Ledger.Common;

namespace UiPath.Platform.Ledger.Model;

[Table("Ledger")]
public class UiLedger
{
    [Key]
    public virtual long LedgerId { get; set; }

    [MaxLength(256)]
    public virtual string EntityId { get; set; }

    [MaxLength(256)]
    public virtual string EntityName { get; set; }

    [MaxLength(256)]
    public virtual string EventName { get; set; }

    public virtual Guid? CorrelationId { get; set; }

    public virtual string CustomData { get; set; }

    public virtual LedgerState State { get; set; }

    public virtual DateTime CreationTime { get; set; }

    public virtual int? TenantId { get; set; }

    public virtual Guid? TenantKey { get; set; }

    public virtual Guid? UserKey { get; set; }

    public virtual Guid? AccountKey { get; set; }

    [MaxLength(256)]
    public virtual string PartitionId { get; set; }
}
