/*
 * Maps per-project settings to ProjectSettings: a prefix, a maximum number of test steps, an
 * integer key sequence and a time zone string. It also holds tenant and soft-delete fields and
 * links to its project by ProjectId.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.TestManagementHub.Common.Domain;

namespace UiPath.TestManagementHub.TestManagement.Domain
{
    [Table("ProjectSettings")]
    public class ProjectSettingsEntity : BaseGuidEntity, ITenantAware, ISoftDeletable
    {
        [Column("ProjectId")]
        public Guid ProjectId { get; set; }

        [Column("ProjectPrefix")]
        public string ProjectPrefix { get; set; }

        [Column("MaxNumberOfTestSteps")]
        public int MaxNumberOfTestSteps { get; set; }

        /// <summary>
        /// The property name differs from its column ObjKeySequence, so raw SQL must use the column
        /// name.
        /// </summary>
        [Column("ObjKeySequence")]
        public int ObjectKeySequence { get; set; }

        [Column("TenantId")]
        public Guid TenantId { get; set; }

        [Column("IsDeleted")]
        public bool IsDeleted { get; set; }

        [Column("Deleted")]
        public DateTime? Deleted { get; set; }

        [Column("DeletedBy")]
        public Guid? DeletedBy { get; set; }

        /// <summary>
        /// Held as a plain string; nothing here checks that it names a valid time zone.
        /// </summary>
        [Column("ProjectTimeZone")]
        public string ProjectTimeZone { get; set; }

        [ForeignKey("ProjectId")]
        public virtual ProjectEntity Project { get; set; }
    }
}
