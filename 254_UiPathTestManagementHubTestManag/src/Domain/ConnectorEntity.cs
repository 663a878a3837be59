/*
 * Maps a connector row in the Connectors table. Each row has a Type string and four flags that
 * choose which kinds of objects it syncs. It also has soft-delete fields: IsDeleted, Deleted and
 * DeletedBy. Each connector belongs to one project through ProjectId and the virtual Project
 * navigation.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics.CodeAnalysis;
using UiPath.TestManagementHub.Common.Domain;

namespace UiPath.TestManagementHub.TestManagement.Domain
{
    [Table("Connectors")]
    public class ConnectorEntity : BaseEntity, ITenantAware, ISoftDeletable, IProjectAware
    {
        [Column("ProjectId")]
        public Guid ProjectId { get; set; }

        [Column("Type")]
        public string Type { get; set; }

        [Column("SyncRequirements")]
        public bool SyncRequirements { get; set; }

        [Column("SyncDefects")]
        public bool SyncDefects { get; set; }

        [Column("SyncTestCases")]
        public bool SyncTestCases { get; set; }

        [Column("SyncExecutions")]
        public bool SyncExecutions { get; set; }

        [Column("TenantId")]
        public Guid TenantId { get; set; }

        [Column("IsDeleted")]
        public bool IsDeleted { get; set; }

        /// <summary>
        /// Deleted and DeletedBy are nullable, so a row with IsDeleted false can leave both empty.
        /// </summary>
        [Column("Deleted")]
        public DateTime? Deleted { get; set; }

        [Column("DeletedBy")]
        public Guid? DeletedBy { get; set; }

        /// <summary>
        /// ForeignKey names ProjectId as the column behind this navigation, so the two always refer
        /// to the same project.
        /// </summary>
        [ForeignKey("ProjectId")]
        public virtual ProjectEntity Project { get; set; }
    }
}
