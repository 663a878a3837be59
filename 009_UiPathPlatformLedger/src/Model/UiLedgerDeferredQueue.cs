/*
 * Maps a row of the LedgerDeferredQueue table, keyed by Id, that ties a LedgerId to a subscriber
 * and a deferral id.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace UiPath.Platform.Ledger.Model;

[Table("LedgerDeferredQueue")]
public class UiLedgerDeferredQueue
{
    [Key]
    public virtual long Id { get; set; }

    public virtual long LedgerId { get; set; }

    [MaxLength(256)]
    public virtual string SubscriberId { get; set; }

    [MaxLength(256)]
    public virtual string DeferralId { get; set; }

    public DateTime Timestamp { get; set; }
}
