/*
 * Maps a row of the LedgerDeliveries table, which pairs a ledger entry with a subscriber and a
 * client and carries lease, visibility and retry-count fields.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DataAccess.Ledger.Model
{
    [Table("LedgerDeliveries")]
    public class UiLedgerDeliveries
    {
        [Key]
        public virtual long Id { get; set; }

        /// <summary>
        /// LedgerId is stored as a plain value; no navigation property or foreign-key attribute
        /// links it to the Ledger table.
        /// </summary>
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
}
