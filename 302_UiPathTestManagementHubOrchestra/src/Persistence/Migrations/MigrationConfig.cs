/*
 * Schema, table and column names used by the orchestrator's database migrations, kept as one
 * string per database identifier so every migration spells it the same way.
 */
namespace UiPath.TestManagementHub.Orchestrator.Persistence.Migrations
{
    public static class MigrationConfig
    {
        /// <summary>
        /// The table names below are placed in this schema. Changing the value after migrations
        /// have run would point new migrations at a different schema than the existing tables.
        /// </summary>
        public const string SCHEMA = "tmorch";
        public const string TableTestSetExecutions = "TestSetExecutions";
        public const string TableTestSets = "TestSets";
        public const string TableTestCases = "TestCases";
        public const string TableTestCaseExecutions = "TestCaseExecutions";
        public const string TableTestExecutions = "TestExecutions";
        public const string TableFolders = "Folders";
        public const string TableLinkedTestSets = "LinkedTestSets";

        /// <summary>
        /// These tables hold scheduler background tasks, reconciliation runs and synchronization
        /// tasks rather than test data.
        /// </summary>
        public const string TableBackgroundTasks = "BackgroundTasks";
        public const string TableReconciliations = "Reconciliations";
        public const string TableOrchestratorSynchronizationTasks = "OrchestratorSynchronizationTasks";

        /// <summary>
        /// Values are the literal column identifiers. Editing a value renames nothing in an
        /// existing database; it only changes what later migrations refer to.
        /// </summary>
        public const string ColumnInputArguments = "InputArguments";
        public const string ColumnOutputArguments = "OutputArguments";
        public const string ColumnSynchronizationComplete = "SynchronizationComplete";

        public const string ColumnId = "Id";
        public const string ColumnTenantId = "TenantId";
        public const string ColumnTaskId = "TaskId";
        public const string ColumnParentTaskId = "ParentTaskId";
        public const string ColumnUniqueId = "UniqueId";
        public const string ColumnTestSetExecutionId = "TestSetExecutionId";
        public const string ColumnDataVariationIdentifier = "DataVariationIdentifier";
        public const string ColumnIsReExecutionRunning = "IsReExecutionRunning";
        public const string ColumnEnableCoverage = "EnableCoverage";
        public const string ColumnCreated = "Created";
        public const string ColumnSourceType = "SourceType";
        public const string ColumnTriggerType = "TriggerType";


    }
}
