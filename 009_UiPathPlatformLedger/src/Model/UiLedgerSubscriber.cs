/*
 * Maps a row of the LedgerSubscribers table, keyed by Id. The cleanup SQL takes the smallest
 * LedgerId across these rows and deletes a batch only when every id in it is below that value.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace UiPath.Platform.Ledger.Model;

[Table("LedgerSubscribers")]
public class UiLedgerSubscriber
{
    [Key]
    public virtual long Id { get; set; }

    public virtual long LedgerId { get; set; }

    public virtual long NextLedgerId { get; set; }

    [MaxLength(256)]
    public virtual string SubscriberId { get; set; }

    [MaxLength(256)]
    public virtual string ClientId { get; set; }

    public DateTime Lease { get; set; }

    public DateTime LastAckTime { get; set; }

    public DateTime LastReadTime { get; set; }

    public DateTime VisibleAfter { get; set; }

    public int Retries { get; set; }
}
