using Abp.Domain.Entities;
using UiPath.Orchestrator.Core.Audit;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.Core.Model.Audit
{
    /// <summary>
    /// An entity changed by an audited action; CustomData holds its changed values as JSON.
    /// </summary>
    public class UiAuditLogEntity : Entity<long>, IMayHaveTenant
    {
        public int? TenantId { get; set; }

        public string EntityName { get; set; }

        public long? EntityId { get; set; }

        public long? AuditLogId { get; set; }

        public UiAuditLog AuditLog { get; set; }

        public string CustomData { get; set; }

        public AuditAction Action { get; set; }

        /// <summary>
        /// The row of one entry of the audit log with id infoId, under the given tenant.
        /// </summary>
        public static UiAuditLogEntity CreateFromAuditorEntry(AuditorEntry entry, long infoId, int? tenantId)
        {
            return new UiAuditLogEntity
            {
                TenantId = tenantId,
                EntityName = entry.EntityName,
                EntityId = entry.EntityId,
                AuditLogId = infoId,
                CustomData = entry.Serialize(),
                Action = entry.Action,
            };
        }
    }
}
