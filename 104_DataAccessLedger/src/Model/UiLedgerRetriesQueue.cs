/*
 * Maps a row of the LedgerRetriesQueue table; its columns match those of LedgerDeliveries and link
 * a ledger entry to a subscriber and a client with lease, visibility and retry data.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using DataAccess.Ledger.Common;
using DataAccess.Ledger.Interfaces;

namespace DataAccess.Ledger.Model
{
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
        /// <summary>
        /// Retries is a plain int with no range attribute, so the model sets no bound on it.
        /// </summary>
        public int Retries { get; set; }
    }
}
