/*
 * Sets up the shared AddTenantIdMigrationBase for tmorch.Folders: the constructor passes the
 * injected MigrationSettings through, and the two overrides supply only the table and schema
 * names.
 */
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.Orchestrator.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202009251645, TransactionBehavior.None)]
public class Migration_202009251645_AddTenantIdToFolders : AddTenantIdMigrationBase
{
    public Migration_202009251645_AddTenantIdToFolders(MigrationSettings settings) : base(settings)
    {
    }

    protected override string TableName => "Folders";
    
    protected override string SchemaName => "tmorch";
}
