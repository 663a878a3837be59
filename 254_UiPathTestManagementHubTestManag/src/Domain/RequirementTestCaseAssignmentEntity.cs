/*
 * Maps one join row between a requirement and a test case, holding both ids with a navigation to
 * each, scoped by tenant and project.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.TestManagementHub.Common.Domain;

namespace UiPath.TestManagementHub.TestManagement.Domain
{
    [Table("RequirementTestCaseAssignments")]
    public class RequirementTestCaseAssignmentEntity : BaseGuidEntity, ITenantAware, IProjectAware
    {
        [Column("RequirementId")]
        public Guid RequirementId { get; set; }

        /// <summary>
        /// RequirementEntity's assignment collection uses RequirementId as the foreign key that
        /// backs this navigation.
        /// </summary>
        public virtual RequirementEntity Requirement { get; set; }

        [Column("TestCaseId")]
        public Guid TestCaseId { get; set; }

        public virtual TestCaseEntity TestCase { get; set; }

        [Column("TenantId")]
        public Guid TenantId { get; set; }

        [Column("ProjectId")]
        public Guid ProjectId { get; set; }
    }
}
