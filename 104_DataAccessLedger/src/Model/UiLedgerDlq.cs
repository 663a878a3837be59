/*
 * Maps a row of the LedgerDlq table: a ledger entry id paired with a subscriber and a client, plus
 * its creation time and retry count, with no lease or visibility columns.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using DataAccess.Ledger.Common;
using DataAccess.Ledger.Interfaces;

namespace DataAccess.Ledger.Model
{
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
    }
}
