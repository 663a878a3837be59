/*
 * Maps a project to Projects with its prefix, active flag, authorization flag and soft-delete
 * fields, scoped to a tenant.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.Common.Enums;

namespace UiPath.TestManagementHub.TestManagement.Domain
{
    [Table("Projects")]
    public class ProjectEntity : BaseEntity, ITenantAware, ISoftDeletable
    {
        [Column("ProjectPrefix")]
        public string ProjectPrefix { get; set; }

        [Column("TenantId")]
        public Guid TenantId { get; set; }

        [Column("IsDeleted")]
        public bool IsDeleted { get; set; }

        [Column("Deleted")]
        public DateTime? Deleted { get; set; }

        [Column("DeletedBy")]
        public Guid? DeletedBy { get; set; }

        /// <summary>
        /// This property has no Column attribute, so by convention it maps to a column of the same
        /// name unless configured elsewhere.
        /// </summary>
        public bool IsAuthorizationEnabled { get; set; }

        [Column("IsActive")]
        public bool IsActive { get; set; }
    }
}
