/*
 * Maps one result of a test case within a test execution to the TestCaseLogs table, and supplies
 * TestCaseLogKey to build a query predicate for such a row. A key with a non-empty Id matches that
 * row alone. Otherwise the key matches on test case, execution and variation, and also on run
 * number unless its RunId is zero. The entity also holds result and original result, timing,
 * execution context, and links to its defect, execution and test case.
 */
using System;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq.Expressions;
using UiPath.TestManagementHub.WebApiCommon.Service.Abstract;

namespace UiPath.TestManagementHub.TestManagement.Domain
{
    [Table("TestCaseLogs")]
    public class TestCaseLogEntity : BaseGuidEntity, ITenantAware, ISoftDeletable, IProjectAware
    {
        [Column("TestCaseId")]
        public Guid TestCaseId { get; set; }

        [Column("ProjectId")]
        public Guid ProjectId { get; set; }

        [Column("AutomationId")]
        public Guid? AutomationId { get; set; }

        [Column("TestExecutionId")]
        public Guid TestExecutionId { get; set; }

        [Column("VariationId")]
        public string VariationId { get; set; }

        [Column("TestCaseVersion")]
        public string TestCaseVersion { get; set; }

        [Column("TestExecutionIdExt")]
        public string ExternalTestExecutionId { get; set; }

        [Column("Result")]
        public Result Result { get; set; }

        [Column("OriginalResult")]
        public Result OriginalResult { get; set; }

        [Column("HasError")]
        public bool HasError { get; set; }

        [Column("ExecutionType")]
        public ExecutionType ExecutionType { get; set; }

        [Column("ExecutionStart")]
        public DateTime? ExecutionStart { get; set; }

        [Column("ExecutionEnd")]
        public DateTime? ExecutionEnd { get; set; }

        [Column("ExecutedBy")]
        public string ExecutedBy { get; set; }

        [Column("DetailLink")]
        public string DetailLink { get; set; }

        [Column("IsDeleted")]
        public bool IsDeleted { get; set; } = false;

        [Column("DefectId")]
        public Guid? DefectId { get; set; }

        [Column("TenantId")]
        public Guid TenantId { get; set; }

        [Column("HostMachineName")]
        public string HostMachineName { get; set; }

        [Column("Info")]
        public string Info { get; set; }

        [Column("InputArguments")]
        public string InputArguments { get; set; }

        [Column("OutputArguments")]
        public string OutputArguments { get; set; }

        [Column("RobotName")]
        public string RobotName { get; set; }

        [Column("AutomationProjectName")]
        public string AutomationProjectName { get; set; }

        [Column("AutomationTestCaseName")]
        public string AutomationTestCaseName { get; set; }

        [Column("SynchronizationComplete")]
        public bool? SynchronizationComplete { get; set; }

        /// <summary>
        /// New logs start at run 1, while TestCaseLogKey treats a RunId of 0 as matching any run.
        /// </summary>
        [Column("RunId")]
        public int RunId { get; set; } = 1;

        [Column("ExecutionOrder")]
        public int ExecutionOrder { get; set; } = 0;

        /// <summary>
        /// Because this property and DeletedBy are NotMapped, they live only in memory and are
        /// neither read from nor written to TestCaseLogs; only IsDeleted is stored.
        /// </summary>
        [NotMapped]
        public DateTime? Deleted { get; set; }

        [NotMapped]
        public Guid? DeletedBy { get; set; }

        [Column("Updated")]
        public DateTime Updated { get; set; }

        [ForeignKey("DefectId")]
        public virtual DefectEntity Defect { get; set; }
        [ForeignKey("TestExecutionId")]
        public virtual TestExecutionEntity TestExecution { get; set; }
        /// <summary>
        /// This navigation has no ForeignKey attribute; TestCaseEntity.TestCaseLogs names
        /// TestCaseId, which is this class's TestCaseId column.
        /// </summary>
        public virtual TestCaseEntity TestCase { get; set; }
    }

    /// <summary>
    /// TestCaseId and Id default to Guid.Empty and RunId defaults to 0, so the constructor used
    /// decides which fields are set and therefore which predicate branch applies.
    /// </summary>
    public class TestCaseLogKey : ILogicCompositeKey<TestCaseLogEntity>
    {
        public Guid TestCaseId { get; set; } = Guid.Empty;
        public Guid TestExecutionId { get; set; }
        public string VariationId { get; set; }
        public int RunId { get; set; }
        public Guid Id { get; set; } = Guid.Empty;

        public TestCaseLogKey()
        {

        }

        /// <summary>
        /// Sets only Id, which makes GetLogicPredicate match by primary key and ignore every other
        /// field.
        /// </summary>
        public TestCaseLogKey(Guid id)
        {
            Id = id;
        }

        /// <summary>
        /// Uses an empty variation and leaves RunId at 0, so the key matches the logs of every run
        /// for this case and execution whose VariationId is empty.
        /// </summary>
        public TestCaseLogKey(Guid testCaseId, Guid testExecutionId) : this(testCaseId, testExecutionId, string.Empty)
        { }

        public TestCaseLogKey(Guid testCaseId, Guid testExecutionId, string variationId)
        {
            TestCaseId = testCaseId;
            TestExecutionId = testExecutionId;
            // A null variation becomes the empty string, so keys built with null and with "" give
            // the same predicate.
            VariationId = variationId ?? string.Empty;
        }

        /// <summary>
        /// Sets RunId, which GetLogicPredicate compares, so only the log of that run of the same
        /// case, execution and variation matches.
        /// </summary>
        public TestCaseLogKey(Guid testCaseId, Guid testExecutionId, int runId, string variationId)
        {
            TestCaseId = testCaseId;
            TestExecutionId = testExecutionId;
            RunId = runId;
            VariationId = variationId ?? string.Empty;
        }

        /// <summary>
        /// For example, new TestCaseLogKey(tc, ex, 2, "v1") leaves Id empty, so the first branch
        /// matches rows with that case, execution, VariationId "v1" and RunId 2; built with the
        /// two-argument constructor, RunId is 0 and the run test passes for every row.
        /// </summary>
        public Expression<Func<TestCaseLogEntity, bool>> GetLogicPredicate()
        {
            // Id takes precedence: the other fields are used only while Id is still Guid.Empty.
            if (Id == Guid.Empty)
            {
                return e => e.TestCaseId == TestCaseId && e.TestExecutionId == TestExecutionId && e.VariationId == VariationId
                    && (RunId == 0 || e.RunId == RunId);
            }

            return e => e.Id == Id;
        }
    }
}
