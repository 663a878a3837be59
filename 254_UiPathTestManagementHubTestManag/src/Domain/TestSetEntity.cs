/*
 * Maps a test set to the TestSets table: its project, key and version, source and source details,
 * an optional external id, an optional coverage flag and the tenant id. Test case assignments join
 * on TestSetId and labels on ObjectId. ObjKey and the label names are marked searchable, and the
 * class is tagged with ObjectType.Ts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

namespace UiPath.TestManagementHub.TestManagement.Domain
{
    [Table("TestSets")]
    [CorrespondingObjectType(ObjectType.Ts)]
    public class TestSetEntity : BaseEntity, ISearchableEntity, ITenantAware, IProjectAware
    {
        [Column("ProjectId")]
        public Guid ProjectId { get; set; }

        [Column("ObjKey")]
        [SearchableProperty]
        public string ObjKey { get; set; }

        [Column("Version")]
        public string Version { get; set; }

        [Column("SourceDetails")]
        public string SourceDetails { get; set; }

        [Column("ExternalTestSetId")]
        public Guid? ExternalTestSetId { get; set; }

        [Column("TenantId")]
        public Guid TenantId { get; set; }

        [ForeignKey("ProjectId")]
        public virtual ProjectEntity Project { get; set; }

        /// <summary>
        /// Nullable, so an unset value (null) is kept apart from an explicit false.
        /// </summary>
        [Column("EnableCoverage")]
        public bool? EnableCoverage { get; set; }

        /// <summary>
        /// New test sets default to Source.TestManager.
        /// </summary>
        [Column("Source")]
        public Source Source { get; set; } = Source.TestManager;

        /// <summary>
        /// Names the TestSetId column on each assignment row, which links that row back to this
        /// set.
        /// </summary>
        [ForeignKey("TestSetId")]
        public virtual List<TestSetTestCaseAssignmentEntity> TestSetTestCaseAssignments { get; set; }

        [ForeignKey("ObjectId")]
        [SearchableCollection(nameof(ObjectLabelEntity.Name), typeof(ObjectLabelEntity))]
        public virtual ICollection<ObjectLabelEntity> ObjectLabels { get; set; }
    }
}
