/*
 * Maps a row of the TestSteps table: one step of a test case, identified by TestCaseId and placed
 * within the case by OrderNo. Each row holds the step's action type, description, expected result
 * and clipboard text. Tenant and project ids tie each step to its scope through the ITenantAware
 * and IProjectAware markers.
 */
using UiPath.TestManagementHub.Common.Domain;
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace UiPath.TestManagementHub.TestManagement.Domain
{
    [Table("TestSteps")]
    public class TestStepEntity : BaseGuidEntity, ITenantAware, IProjectAware
    {
        [Column("TestCaseId")]
        public Guid TestCaseId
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

        /// <summary>
        /// OrderNo is a non-nullable int, so every stored step has a position.
        /// </summary>
        [Column("OrderNo")]
        public int OrderNo
        {
            get;
            set;
        }

        [Column("ActionType")]
        public string ActionType
        {
            get;
            set;
        }

        [Column("Description")]
        public string Description
        {
            get;
            set;
        }

        [Column("ExpectedResult")]
        public string ExpectedResult
        {
            get;
            set;
        }

        [Column("ClipboardData")]
        public string ClipboardData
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
    }
}
