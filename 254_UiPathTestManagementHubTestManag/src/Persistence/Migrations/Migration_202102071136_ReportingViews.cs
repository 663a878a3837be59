/*
 * Adds reporting views to the database schema and reverses them on rollback. Up creates two tmcore
 * views that turn numeric object-type codes into readable names, adds timestamp columns to the
 * requirements view, and drops a tmrep results view. Down undoes each of these steps.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202102071136)]
    public class Migration_202102071136_ReportingViews : Migration
    {
        public override void Up()
        {
            // Codes 1 to 5 become names, so ObjectType 3 shows as 'TestCase'; any other code gives
            // a NULL name.
            Execute.Sql(
                @"
    CREATE VIEW [tmcore].[CustomFieldValuesView] AS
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
    FROM [tmcore].[CustomFieldValues]
");
            Execute.Sql(
                @"
    CREATE VIEW [tmcore].[ObjectLabelsView] AS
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
    FROM [tmcore].[ObjectLabels]
");
            // ALTER keeps the existing view name while adding the Updated and Created columns.
            Execute.Sql(
                @"ALTER VIEW [tmcore].[RequirementsView] AS
    SELECT [Id]
          ,[ObjKey]
          ,[Name]
          ,[Description]
          ,[ProjectId]
          ,[Updated]
          ,[Created]
    FROM [tmcore].[Requirements]
");
            // Dropping this view fails if it does not exist.
            Execute.Sql("DROP VIEW [tmrep].[ExecutionResultsView]");
        }

        public override void Down()
        {
            Execute.Sql("DROP VIEW [tmcore].[CustomFieldValuesView]");
            Execute.Sql("DROP VIEW [tmcore].[ObjectLabelsView]");
            // Restores the requirements view without the two timestamp columns.
            Execute.Sql(@"ALTER VIEW [tmcore].[RequirementsView] AS
    SELECT [Id]
          ,[ObjKey]
          ,[Name]
          ,[Description]
          ,[ProjectId]
    FROM [tmcore].[Requirements]");
            // Rebuilding this view needs the tmrep ExecutionResults table.
            Execute.Sql(@"
     CREATE VIEW [tmrep].ExecutionResultsView AS
     SELECT	
        [ProjectId], 
        [Passed], 
        [Failed], 
        [NoResult], 
        [ReportingDate]
     FROM [tmrep].ExecutionResults");
        }
    }
}
