using FluentMigrator;
using Constants = UiPath.TestManagementHub.Orchestrator.Persistence.Migrations.MigrationConfig;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.Orchestrator.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]

// Update the date part of the timestamp to correspond to the release date in the following format: YYYYMMDD 
// and append a sequence number to it: XXXX
// The following migration number is [20201201][1902]

[Migration(202012011902L)]
public class Migration_202012011902_AddTenantIdFromFolderToTestSet : AddTenantIdFromSourceMigrationBase
{
    /// <summary>
    /// The tenant id is copied from Folders, matching TestSets.FolderId to Folders.Id.
    /// </summary>
    protected override string TableName => Constants.TableTestSets;

    protected override string SchemaName => Constants.SCHEMA;

    protected override string JoinColumnName => "FolderId";

    protected override string SourceSchemaName => Constants.SCHEMA;

    protected override string SourceTableName => Constants.TableFolders;

    protected override string SourceJoinColumnName => "Id";
}
