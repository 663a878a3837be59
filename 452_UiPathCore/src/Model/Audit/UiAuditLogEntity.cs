/*
 * Defines a detail row in AuditLogEntities for one entity touched by an audit log: its name, its
 * id, the action taken and a serialized copy of the entry. CreateFromAuditorEntry turns one
 * AuditorEntry into such a row, linked to a given log id.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities;
using UiPath.Core.Audit;
using UiPath.Core.Enums;

namespace UiPath.Core.Model.Audit
{
    /// <summary>
    /// Custom solution for audit logging entities. The database table for the entity associated is AuditLogEntities.
    /// </summary>
    [Table("AuditLogEntities")]
    public class UiAuditLogEntity : Entity<long>
    {
        /// <summary>
        /// The column holds at most 256 characters.
        /// </summary>
        [MaxLength(256)]
        public virtual string EntityName { get; set; }
        
        public virtual long? EntityId { get; set; }
        
        public virtual long? AuditLogId { get; set; }
        
        public virtual string CustomData { get; set; }

        public virtual AuditAction Action { get; set; }

        [ForeignKey(nameof(AuditLogId))]
        public virtual UiAuditLog AuditLog { get; set; }

        /// <summary>
        /// infoId is stored as the foreign key, so it must be the id of a saved UiAuditLog.
        /// CustomData holds whatever entry.Serialize returns.
        /// </summary>
        public static UiAuditLogEntity CreateFromAuditorEntry(AuditorEntry entry, long infoId)
        {
            return new UiAuditLogEntity
            {
                EntityName = entry.EntityName,
                EntityId = entry.EntityId,
                CustomData = entry.Serialize(),
                AuditLogId = infoId,
                Action = entry.Action
            };
        }
    }
}
