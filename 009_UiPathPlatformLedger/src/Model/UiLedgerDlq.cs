/*
 * Maps a row of the LedgerDlq table, keyed by Id. The cleanup SQL never deletes a Ledger row whose
 * LedgerId appears in this table.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace UiPath.Platform.Ledger.Model;

[Table("LedgerDlq")]
public class UiLedgerDlq
{
    [Key]
    public virtual long Id { get; set; }

    public virtual long LedgerId { get; set; }

    [MaxLength(256)]
    public virtual string SubscriberId { get; set; }

    [MaxLength(256)]
    public virtual string ClientId { get; set; }

    public DateTime CreatedTime { get; set; }

    public int Retries { get; set; }

    [MaxLength(256)]
    public virtual string PartitionId { get; set; }
}
