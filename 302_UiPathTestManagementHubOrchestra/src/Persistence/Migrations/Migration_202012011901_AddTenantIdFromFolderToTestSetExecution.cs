/*
 * Deletes test executions and test case executions that belong to test set executions with no
 * matching folder, then runs the inherited migration. The overridden properties configure that
 * migration: target table TestSetExecutions in the shared schema, joined on FolderId to
 * Folders.Id.
 */
using FluentMigrator;
using Constants = UiPath.TestManagementHub.Orchestrator.Persistence.Migrations.MigrationConfig;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.Orchestrator.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]

// Update the date part of the timestamp to correspond to the release date in the following format: YYYYMMDD 
// and append a sequence number to it: XXXX
// The following migration number is [20201201][1901]

[Migration(202012011901L)]
public class Migration_202012011901_AddTenantIdFromFolderToTestSetExecution : AddTenantIdFromSourceMigrationBase
{
    protected override string TableName => Constants.TableTestSetExecutions;

    protected override string SchemaName => Constants.SCHEMA;

    /// <summary>
    /// Joins against SourceTableName on SourceJoinColumnName.
    /// </summary>
    protected override string JoinColumnName => "FolderId";

    protected override string SourceSchemaName => Constants.SCHEMA;

    protected override string SourceTableName => Constants.TableFolders;

    protected override string SourceJoinColumnName => "Id";

    public override void Up()
    {
        // The LEFT JOIN with f.Id IS NULL selects test set executions whose FolderId matches no
        // folder. A NULL FolderId also qualifies, because it never equals f.Id. The same subquery
        // feeds both deletes.
        Execute.Sql($@"
                DELETE t
                FROM [{SchemaName}].[{Constants.TableTestExecutions}] t
                WHERE t.[TestSetExecutionId]
                IN (
                  SELECT tt.Id
                  FROM [{SchemaName}].[{Constants.TableTestSetExecutions}] tt
                  LEFT JOIN [{SchemaName}].[{Constants.TableFolders}] f
                  ON tt.[FolderId] = f.Id
                  WHERE f.Id IS NULL
                )

                DELETE t
                FROM [{SchemaName}].[{Constants.TableTestCaseExecutions}] t
                WHERE t.[TestSetExecutionId]
                IN (
                  SELECT tt.Id
                  FROM [{SchemaName}].[{Constants.TableTestSetExecutions}] tt
                  LEFT JOIN [{SchemaName}].[{Constants.TableFolders}] f
                  ON tt.[FolderId] = f.Id
                  WHERE f.Id IS NULL
                )");
        // Runs only after the orphaned child rows are removed.
        base.Up();
    }
}
