/*
 * Records one tenant decommission operation in the TenantDecommissionAudit table. Each row holds
 * the tenant and organization, the operation id, type and status, its start time and a callback
 * URL. OperationEnd and DeletionTime are nullable, so a row can exist before either is known.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

namespace UiPath.TestManagementHub.TestManagement.Domain
{
    [Table("TenantDecommissionAudit")]
    public class TenantDecommissionAuditEntity : BaseGuidEntity, ITenantAware
    {
        [Column("TenantId")]
        public Guid TenantId { get; set; }

        [Column("OperationId")]
        public Guid OperationId { get; set; }

        [Column("OperationStart")]
        public DateTime OperationStart { get; set; }

        [Column("OperationEnd")]
        public DateTime? OperationEnd { get; set; }

        [Column("OperationStatus")]
        public TenantDecommissionOperationStatus OperationStatus { get; set; }

        [Column("OperationType")]
        public TenantDecommissionOperationType OperationType { get; set; }

        [Column("OrganizationId")]
        public Guid OrganizationId { get; set; }

        [Column("CallbackUrl")]
        public string CallbackUrl { get; set; }

        [Column("DeletionTime")]
        public DateTime? DeletionTime { get; set; }

        /// <summary>
        /// Defaults to the UTC time at which the object is constructed. When EF loads a row, the
        /// stored value replaces it, so the default only matters for new rows.
        /// </summary>
        [Column("Created")]
        public DateTime Created { get; set; } = DateTime.UtcNow;

    }
}
