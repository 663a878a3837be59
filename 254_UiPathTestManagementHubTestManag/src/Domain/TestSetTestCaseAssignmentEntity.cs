/*
 * Maps a row of the TestSetTestCaseAssignments table, which links one test set to one test case
 * and is scoped by tenant and project. The two Guid columns hold the keys, and the virtual
 * navigation properties let the ORM load the related entities.
 */
using UiPath.TestManagementHub.Common.Domain;
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace UiPath.TestManagementHub.TestManagement.Domain
{
    [Table("TestSetTestCaseAssignments")]
    public class TestSetTestCaseAssignmentEntity : BaseGuidEntity, ITenantAware, IProjectAware
    {
        [Column("TestSetId")]
        public Guid TestSetId
        {
            get;
            set;
        }

        public virtual TestSetEntity TestSet
        {
            get;
            set;
        }

        [Column("TestCaseId")]
        public Guid TestCaseId
        {
            get;
            set;
        }

        [Column("TenantId")]
        public Guid TenantId
        {
            get;
            set;
        }

        [Column("ProjectId")]
        public Guid ProjectId
        {
            get;
            set;
        }

        public virtual TestCaseEntity TestCase
        {
            get;
            set;
        }
    }
}
