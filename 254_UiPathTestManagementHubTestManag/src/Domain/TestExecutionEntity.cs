/*
 * Maps a test execution run to the TestExecutions table. An execution belongs to a project and
 * optionally to a test set, and holds its timing, source, status, execution type, run number and
 * soft-delete fields. Its TestCaseLogs collection holds the per-case results.
 * TestExecutionWithStatsView pairs an execution with pass, fail and none counts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.Common.Enums;

namespace UiPath.TestManagementHub.TestManagement.Domain
{
    [Table("TestExecutions")]
    public class TestExecutionEntity : BaseEntity, ITenantAware, IProjectAware, ISoftDeletable
    {
        [Column("ProjectId")]
        public Guid ProjectId { get; set; }

        [Column("TestSetId")]
        public Guid? TestSetId { get; set; }

        [Column("ExecutionStart")]
        public DateTime? ExecutionStart { get; set; }

        [Column("ExecutionFinished")]
        public DateTime? ExecutionFinished { get; set; }

        [Column("ReportingDate")]
        public DateTime? ReportingDate { get; set; }

        [Column("Source")]
        public Source Source { get; set; }

        [Column("SourceDetails")]
        public string SourceDetails { get; set; }

        [Column("TenantId")]
        public Guid TenantId { get; set; }

        [ForeignKey("ProjectId")]
        public virtual ProjectEntity Project { get; set; }

        [Column("IsDeleted")]
        public bool IsDeleted { get; set; }

        [Column("Deleted")]
        public DateTime? Deleted { get; set; }

        [Column("DeletedBy")]
        public Guid? DeletedBy { get; set; }

        /// <summary>
        /// New executions start as Pending, with ExecutionType.None and run 1, until code sets
        /// other values.
        /// </summary>
        [Column("Status")]
        public TestExecutionStatus Status { get; set; } = TestExecutionStatus.Pending;

        [Column("ExecutionType")]
        public ExecutionType ExecutionType { get; set; } = ExecutionType.None;

        [Column("RunId")]
        public int RunId { get; set; } = 1;

        /// <summary>
        /// Initialised to an empty list so that logs can be added to a new execution without a null
        /// check. There is no ForeignKey attribute here; TestCaseLogEntity.TestExecution supplies
        /// TestExecutionId.
        /// </summary>
        public virtual List<TestCaseLogEntity> TestCaseLogs { get; set; } = [];

        [Column("EnforceExecutionOrder")]
        public bool EnforceExecutionOrder { get; set; } = false;
    }

    /// <summary>
    /// A plain holder with no mapping attributes that computes nothing itself, so the three counts
    /// are whatever the code building it assigns.
    /// </summary>
    public class TestExecutionWithStatsView
    {
        public virtual TestExecutionEntity TestExecution { get; set; }
        public int Passed { get; set; }
        public int Failed { get; set; }
        public int None {  get; set; }
    }
}
