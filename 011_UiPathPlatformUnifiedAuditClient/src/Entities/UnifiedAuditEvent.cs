/*
 * Audit event entity mapped to the UnifiedAuditEvents table. It extends the base event with a
 * required state, an optional last-modified time and its own version property.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.Platform.UnifiedAudit.Common.EntityFrameworkCore.Entities;
using UiPath.Platform.UnifiedAudit.Common.EntityFrameworkCore.Enums;

namespace UiPath.Platform.UnifiedAudit.Client.EntityFrameworkCore.Entities
{
    [Table("UnifiedAuditEvents")]
    public class UnifiedAuditEvent : AuditEventBase
    {
        /// <summary>
        /// New events default to the first version unless a caller sets another version.
        /// </summary>
        public UnifiedAuditEvent()
        {
            Version = AuditEventVersion.V1;
        }

        [Required]
        public AuditEventState State { get; set; }

        public DateTime? LastModified { get; set; }

        /// <summary>
        /// The new keyword hides the base Version, so code that reaches the object through an
        /// AuditEventBase reference reads the base property, not this one.
        /// </summary>
        public new AuditEventVersion Version { get; set; }
    }
}
