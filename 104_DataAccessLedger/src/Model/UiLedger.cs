/*
 * Maps one row of the Ledger table for Entity Framework Core: a ledger entry keyed by LedgerId,
 * with entity id and name capped at 256 characters, free-form custom data, a state and a creation
 * time.
 */
using System;
using System.Collections.Concurrent;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using DataAccess.Ledger.Common;
using DataAccess.Ledger.Interfaces;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;

namespace DataAccess.Ledger.Model
{
    [Table("Ledger")]
    public class UiLedger : ILedger
    {
        [Key]
        public virtual long LedgerId { get; set; }

        [MaxLength(256)]
        public virtual string EntityId { get; set; }

        [MaxLength(256)]
        public virtual string EntityName {get; set;}

        /// <summary>
        /// CorrelationId and TenantId are nullable, so an entry may carry neither.
        /// </summary>
        public virtual Guid? CorrelationId { get; set; }
        public virtual string CustomData { get; set; }

        public virtual LedgerState State { get; set; }

        public virtual DateTime CreationTime { get; set; }

        public virtual int? TenantId { get; set; }
    }
}
