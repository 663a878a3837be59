/*
 * Creates the tmcore Tenants table and seeds it with one row per tenant already referenced by
 * Projects; Down drops the table.
 */
using System;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202011300616)]
public class Migration_202011300616_InitialTenantEntity : Migration
{
    private readonly MigrationSettings _settings;

    public Migration_202011300616_InitialTenantEntity(MigrationSettings settings)
    {
        // A null settings argument fails at construction, before Up or Down can run.
        _settings = settings ?? throw new ArgumentNullException(nameof(settings));
    }

    public override void Up()
    {
        // Id is the primary key, so the seed query below uses DISTINCT because many projects can
        // share a TenantId; AccountId is left null.
        Create.Table("Tenants").InSchema("tmcore")
            .WithColumn("Id").AsGuid().NotNullable().PrimaryKey()
            .WithColumn("AccountId").AsGuid().Nullable();

        // insert initial data into Tenant table from all available Projects
        Execute.Sql(@"INSERT INTO [tmcore].[Tenants] ([Id])
                           SELECT DISTINCT [TenantId]
                           FROM [tmcore].[Projects]");
    }

    public override void Down()
    {
        Delete.Table("Tenants").InSchema("tmcore");
    }
}
