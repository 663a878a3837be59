/*
 * Defines the audit record stored in the AuditLogs table. It extends the base audit properties
 * with an action, component, display name, version and entity id, and links to the acting user and
 * to per-entity detail rows. CreateFromAuditorInfo builds one record from a single AuditorInfo:
 * the base class maps the standard fields, and the custom fields are copied across directly.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Auditing;
using UiPath.Core.Audit;
using UiPath.Core.Enums;
using UiPath.Core.Model.Users;

namespace UiPath.Core.Model.Audit
{
    /// <summary>
    /// Custom solution for audit logging. The database table for the entity associated is AuditLogs.
    /// This is inherited from AuditLog which contains the default audit properties.
    /// </summary>
    [Table("AuditLogs")]
    public class UiAuditLog : AuditLog
    {
        public virtual AuditAction Action { get; set; }
        
        public virtual AuditComponent Component { get; set; }
        
        public virtual string DisplayName { get; set; }

        public virtual AuditVersion? Version { get; set; }
        
        public virtual long? EntityId { get; set; }

        /// <summary>
        /// Navigation to the user whose UserId is inherited from the base audit log, so ForeignKey
        /// names that inherited column rather than a property declared here.
        /// </summary>
        [ForeignKey("UserId")]
        public virtual UiUser User { get; set; }

        /// <summary>
        /// Detail rows that point back to this log through UiAuditLogEntity.AuditLogId.
        /// </summary>
        public ICollection<UiAuditLogEntity> Entities { get; set; }
        
        
        public static UiAuditLog CreateFromAuditorInfo(AuditorInfo info)
        {
            // The base factory fills only the standard fields, and its result serves only as a
            // source of values. A new UiAuditLog has to be built so it can carry the extra
            // properties.
            AuditLog baseLog = CreateFromAuditInfo(info);

            return new UiAuditLog
            {
                Id = info.Id ?? 0,
                Action = info.Action, 
                Component = info.Component, 
                DisplayName = info.DisplayName, 
                Version = info.Version,
                EntityId = info.EntityId,
                TenantId = baseLog.TenantId,
                UserId = baseLog.UserId,
                ServiceName = baseLog.ServiceName,
                MethodName = baseLog.MethodName,
                Parameters = baseLog.Parameters,
                ExecutionTime = baseLog.ExecutionTime,
                ExecutionDuration = baseLog.ExecutionDuration,
                ClientIpAddress = baseLog.ClientIpAddress,
                ClientName = baseLog.ClientName,
                BrowserInfo = baseLog.BrowserInfo,
                Exception = baseLog.Exception,
                ImpersonatorUserId = baseLog.ImpersonatorUserId,
                ImpersonatorTenantId = baseLog.ImpersonatorTenantId,
                CustomData = baseLog.CustomData,
            };
        }
    }
}
