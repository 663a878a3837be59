/*
 * Maps a project defect to Defects. It holds a string Priority and Status, a link to its project
 * and a collection of test case logs. It also records connector sync state: SyncStatus, an
 * optional SyncTimeStamp and free-text Logs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Enums;

namespace UiPath.TestManagementHub.TestManagement.Domain
{
    [Table("Defects")]
    public class DefectEntity : BaseEntity, ITenantAware, IProjectAware
    {
        [Column("Priority")]
        public string Priority { get; set; }

        [Column("Status")]
        public string Status { get; set; }

        [Column("ProjectId")]
        public Guid ProjectId { get; set; }

        [ForeignKey("ProjectId")]
        public virtual ProjectEntity Project { get; set; }

        public virtual IEnumerable<TestCaseLogEntity> TestCaseLogs { get; set; }

        [Column("TenantId")]
        public Guid TenantId { get; set; }

        [Column("SyncStatus")]
        public SyncStatus SyncStatus { get; set; } = default;

        /// <summary>
        /// Nullable, so a defect with no recorded sync time leaves it empty.
        /// </summary>
        [Column("SyncTimeStamp")]
        public DateTime? SyncTimeStamp { get; set; }

        [Column("Logs")]
        public string Logs { get; set; }
    }
}
