/*
 * Adds two indexes on tmcore TestCaseLogResultOverride. A unique one on TestCaseLogId lets each
 * test case log have at most one override row. A composite ascending one covers TestCaseLogId,
 * TenantId and ProjectId. Down drops both indexes by name.
 */
using UiPath.TestManagementHub.TestManagement.Domain;
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations;

[ExcludeFromCodeCoverage]
[Migration(202308221325)]
[Tags(MigrationTags.V1, "Development", "Staging", "Production")]
public class Migration_202308221325_AddIndexsTestCaseLogResultOverride : Migration
{
    private const string SchemaName = "tmcore";
    private const string IndexName = "IX_TestCaseLogResultOverride_TestCaseLogId_TenantId_ProjectId";
    private const string UniquenessIndexName = "Uq_TestCaseLogResultOverride_TestCaseLogId";
    
    public override void Up()
    {
        // Creating this index fails if the table already holds two rows for the same
        // TestCaseLogId.
        Create.Index(UniquenessIndexName)
              .OnTable(MigrationConfig.TableTestCaseLogResultOverride)
              .InSchema(SchemaName)
              .OnColumn(nameof(TestCaseLogResultOverrideEntity.TestCaseLogId))
              .Unique();

        // Leading with TestCaseLogId, this index serves lookups that filter on the log id together
        // with the tenant and project.
        Create.Index(IndexName)
              .OnTable(MigrationConfig.TableTestCaseLogResultOverride)
              .InSchema(SchemaName)
              .OnColumn(nameof(TestCaseLogResultOverrideEntity.TestCaseLogId)).Ascending()
              .OnColumn(nameof(TestCaseLogResultOverrideEntity.TenantId)).Ascending()
              .OnColumn(nameof(TestCaseLogResultOverrideEntity.ProjectId)).Ascending();
    }

    public override void Down()
    {
        Delete.Index(UniquenessIndexName).OnTable(MigrationConfig.TableTestCaseLogResultOverride)
              .InSchema(SchemaName);
        Delete.Index(IndexName).OnTable(MigrationConfig.TableTestCaseLogResultOverride)
              .InSchema(SchemaName);
    }
}
