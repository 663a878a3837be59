/*
 * Maps a test case to the TestCases table and ties it to its project, its container, optional
 * automation and connector ids, and soft-delete fields. Navigation collections reach the case's
 * test steps, requirement and test-set assignments, labels and execution logs. Each collection is
 * joined through the foreign key column named in its attribute. ObjKey and the label names are
 * marked searchable, and the CorrespondingObjectType attribute tags the class with ObjectType.Tc.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.Common.Enums;

namespace UiPath.TestManagementHub.TestManagement.Domain
{
    [Table("TestCases")]
    [CorrespondingObjectType(ObjectType.Tc)]
    public class TestCaseEntity : BaseEntity, ISearchableEntity, ITenantAware, IProjectAware, ISoftDeletable
    {
        [Column("ProjectId")]
        public Guid ProjectId { get; set; }

        [Column("ObjKey")]
        [SearchableProperty]
        public string ObjKey { get; set; }

        [Column("Version")]
        public string Version { get; set; }

        [Column("InputParams")]
        public string InputParams { get; set; }

        [Column("AutomationId")]
        public Guid? AutomationId { get; set; }

        [Column("ContainerId")]
        public Guid ContainerId { get; set; }

        [Column("AutomationTestCaseName")]
        public string AutomationTestCaseName { get; set; }

        [Column("AutomationProjectName")]
        public string AutomationProjectName { get; set; }

        /// <summary>
        /// The property name differs from the column it maps to: ForeignReference is stored as
        /// ForeignRef.
        /// </summary>
        [Column("ForeignRef")]
        public string ForeignReference { get; set; }

        [Column("ConnectorTestCaseId")]
        public Guid? ConnectorTestCaseId { get; set; }

        [Column("TenantId")]
        public Guid TenantId { get; set; }

        [Column("IsDeleted")]
        public bool IsDeleted { get; set; }

        [Column("Deleted")]
        public DateTime? Deleted { get; set; }

        [Column("DeletedBy")]
        public Guid? DeletedBy { get; set; }

        [ForeignKey("ProjectId")]
        public virtual ProjectEntity Project { get; set; }

        /// <summary>
        /// The ForeignKey attribute on a collection names a column on the child row, here
        /// TestCaseId on each TestStepEntity, not a column of TestCases; the assignment and log
        /// collections below follow the same pattern.
        /// </summary>
        [ForeignKey("TestCaseId")]
        public virtual List<TestStepEntity> TestSteps { get; set; }

        [ForeignKey("TestCaseId")]
        public virtual List<RequirementTestCaseAssignmentEntity> RequirementTestCaseAssignments { get; set; }

        [ForeignKey("TestCaseId")]
        public virtual List<TestSetTestCaseAssignmentEntity> TestSetTestCaseAssignments { get; set; }

        /// <summary>
        /// Labels join on an ObjectId column of the label row rather than TestCaseId, and
        /// SearchableCollection names ObjectLabelEntity.Name as the value to search.
        /// </summary>
        [ForeignKey("ObjectId")]
        [SearchableCollection(nameof(ObjectLabelEntity.Name), typeof(ObjectLabelEntity))]
        public virtual ICollection<ObjectLabelEntity> ObjectLabels { get; set; }

        [ForeignKey("TestCaseId")]
        public virtual ICollection<TestCaseLogEntity> TestCaseLogs { get; set; }
    }
}
