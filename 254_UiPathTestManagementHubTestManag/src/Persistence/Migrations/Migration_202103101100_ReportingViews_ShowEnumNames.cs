/*
 * Redefines four reporting views in the tmcore schema so that integer enum columns come back as
 * readable names, with the raw number kept in a matching column ending in Value. Up replaces each
 * view definition and Down puts back the previous shapes. Both use ALTER VIEW, so the views must
 * already exist when either method runs. Each method issues its four statements in the order
 * written, and each statement is independent of the others.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    /// <summary>
    /// The version number sets where this migration sits in the ordered sequence the runner
    /// applies. The tags decide which tagged runs pick it up.
    /// </summary>
    [Migration(202103101100, TransactionBehavior.Default)]
    [Tags("Development", "Staging", "Production")]
    [Tags("V1")]
    public class Migration_202103101100_ReportingViews_ShowEnumNames : Migration
    {
        /// <summary>
        /// After Up, the original column names carry text, not numbers, so a reader expecting an
        /// integer in Source, Status, Result or ObjectType must switch to the Value column. No CASE
        /// here has an ELSE, so an unlisted code gives NULL in the name column while the Value
        /// column keeps the number. For example, a Status of 6 shows StatusValue 6 and Status NULL.
        /// </summary>
        public override void Up()
        {
            // Both Source and Status get a Value and name pair. Every other column passes through
            // unchanged.
            Execute.Sql(@"
                        ALTER VIEW [tmcore].[TestExecutionsView] AS
                        SELECT 
                            [Name],
                            [ProjectId],
                            [ExecutionStart],
                            [ExecutionFinished],
                            [Id],
                            [Description],
                            [ReportingDate],
                            [Source] AS [SourceValue],
                            CASE [Source]
                                WHEN 1 THEN 'TestManager'
                                WHEN 2 THEN 'Orchestrator'
                                WHEN 3 THEN 'ThirdParty'
                            END AS [Source],
                            [SourceDetails],
                            [Status] AS [StatusValue],
                            CASE [Status]
                                WHEN 1 THEN 'Pending'
                                WHEN 2 THEN 'Running'
                                WHEN 3 THEN 'Cancelling'
                                WHEN 4 THEN 'Finished'
                                WHEN 5 THEN 'Cancelled'
                            END AS [Status],
                            [Created],
                            [Updated]
                        FROM [tmcore].[TestExecutions]");

            // Result code 0 maps to 'None', so a stored zero shows a name and not NULL.
            Execute.Sql(@"
                        ALTER VIEW [tmcore].[TestCaseLogsView] AS
                        SELECT
                            [TestCaseId], 
                            [TestExecutionId], 
                            [TestCaseVersion], 
                            [Result] as [ResultValue], 
	                        CASE [Result]
                                WHEN 0 THEN 'None'
                                WHEN 1 THEN 'Passed'
                                WHEN 2 THEN 'Failed'
                            END as [Result], 
                            [ExecutionStart],
                            [ExecutionEnd], 
                            [ExecutedBy], 
                            [VariationId], 
                            [DefectId]
                        FROM [tmcore].[TestCaseLogs]");

            // Before this change, ObjectType was numeric and the text sat in ObjectTypeName, as
            // Down shows. Now ObjectType holds the text and ObjectTypeName no longer exists, so
            // queries that use that column stop working.
            Execute.Sql(@"
                        ALTER VIEW [tmcore].[CustomFieldValuesView] AS
                        SELECT 
                            [Name],
                            [Value],
                            [ObjectId],
                            [ObjectType] AS [ObjectTypeValue],
                            CASE [ObjectType] 
                                WHEN 1 THEN 'Project'
                                WHEN 2 THEN 'Requirement'
                                WHEN 3 THEN 'TestCase'
                                WHEN 4 THEN 'TestSet'
                                WHEN 5 THEN 'TestExecution'
                            END AS [ObjectType],
                            [Created],
                            [Updated] 
                        FROM [tmcore].[CustomFieldValues]");

            // Uses the same code-to-name mapping as the custom field view. Both CASE lists must be
            // kept identical if object types change.
            Execute.Sql(@"
                        ALTER VIEW [tmcore].[ObjectLabelsView] AS
                        SELECT 
                            [ProjectId], 
                            [ObjectId], 
                            [ObjectType] AS [ObjectTypeValue],
                            CASE [ObjectType]
                                WHEN 1 THEN 'Project'
                                WHEN 2 THEN 'Requirement'
                                WHEN 3 THEN 'TestCase'
                                WHEN 4 THEN 'TestSet'
                                WHEN 5 THEN 'TestExecution'
                            END AS [ObjectType],
                            [Name], 
                            [Created], 
                            [Updated]
                        FROM [tmcore].[ObjectLabels]");

        }
        /// <summary>
        /// Down restores the definitions that Up replaced, and it must match them exactly for
        /// rolling back and reapplying to be consistent.
        /// </summary>
        public override void Down()
        {
            // Restores the plain numeric Source and Status columns, with no name columns.
            Execute.Sql(@"
                        ALTER VIEW [tmcore].[TestExecutionsView] AS
                        SELECT 
                            [Name],
                            [ProjectId],
                            [ExecutionStart],
                            [ExecutionFinished],
                            [Id],
                            [Description],
                            [ReportingDate],
                            [Source],
                            [SourceDetails],
                            [Status],
                            [Created],
                            [Updated]
                        FROM [tmcore].[TestExecutions]");

            // Result goes back to the raw stored number.
            Execute.Sql(@"
                        ALTER VIEW [tmcore].[TestCaseLogsView] AS
                        SELECT
                            [TestCaseId], 
                            [TestExecutionId], 
                            [TestCaseVersion], 
                            [Result], 
                            [ExecutionStart],
                            [ExecutionEnd], 
                            [ExecutedBy], 
                            [VariationId], 
                            [DefectId]
                        FROM [tmcore].[TestCaseLogs]");

            // Restores ObjectType as a number and the name under ObjectTypeName. The explicit ELSE
            // NULL gives the same result as leaving ELSE out.
            Execute.Sql(@"
                        ALTER VIEW [tmcore].[CustomFieldValuesView] AS
                        SELECT 
                            [Name],
                            [Value],
                            [ObjectId],
                            [ObjectType],
                            CASE [ObjectType] 
                                WHEN 1 THEN 'Project'
                                WHEN 2 THEN 'Requirement'
                                WHEN 3 THEN 'TestCase'
                                WHEN 4 THEN 'TestSet'
                                WHEN 5 THEN 'TestExecution'
                                ELSE NULL
                            END AS [ObjectTypeName],
                            [Created],
                            [Updated] 
                        FROM [tmcore].[CustomFieldValues]");

            // Mirrors the custom field view's rollback, with the same mapping and the same
            // ObjectTypeName column.
            Execute.Sql(@"
                        ALTER VIEW [tmcore].[ObjectLabelsView] AS
                        SELECT 
                            [ProjectId], 
                            [ObjectId], 
                            [ObjectType],
                            CASE [ObjectType] 
                                WHEN 1 THEN 'Project'
                                WHEN 2 THEN 'Requirement'
                                WHEN 3 THEN 'TestCase'
                                WHEN 4 THEN 'TestSet'
                                WHEN 5 THEN 'TestExecution'
                                ELSE NULL
                            END AS [ObjectTypeName],
                            [Name], 
                            [Created], 
                            [Updated]
                        FROM [tmcore].[ObjectLabels]");

        }
    }
}
