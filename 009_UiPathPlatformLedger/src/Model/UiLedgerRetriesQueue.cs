/*
 * Maps a row of the LedgerRetriesQueue table, keyed by Id, that ties a LedgerId to a subscriber
 * and a client. It also holds timing columns and a retry count.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace UiPath.Platform.Ledger.Model;

[Table("LedgerRetriesQueue")]
public class UiLedgerRetriesQueue
{
    [Key]
    public virtual long Id { get; set; }

    public virtual long LedgerId { get; set; }

    [MaxLength(256)]
    public virtual string SubscriberId { get; set; }

    [MaxLength(256)]
    public virtual string ClientId { get; set; }

    public DateTime Lease { get; set; }

    public DateTime CreatedTime { get; set; }

    public DateTime LastUpdatedTime { get; set; }

    public DateTime VisibleAfter { get; set; }

    public int Retries { get; set; }
}
