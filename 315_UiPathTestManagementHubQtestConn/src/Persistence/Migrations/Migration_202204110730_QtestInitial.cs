/*
 * Sets up the tmqtest schema and its Connections table, keyed by a Guid Id, with a Token column
 * that defaults to a new GUID and is kept unique by the UC_Token constraint. Up creates the
 * schema, then the table, then the helper's fast-GUID setup on Id, then the constraint; Down
 * undoes these steps in reverse order.
 */
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.Qtest.Connector.Persistence.Migrations;

[Migration(202204110730, TransactionBehavior.Default)]
[ExcludeFromCodeCoverage]
[Tags("V1")]
[Tags("Development", "Staging", "Production")]
public class Migration_202204110730_QtestInitial : Migration
{
    public override void Up()
    {
        // The schema must exist before any table can be created in it.
        Create.Schema("tmqtest");

        Create.Table("Connections")
            .InSchema("tmqtest")
            .WithColumn("Id").AsGuid().NotNullable().PrimaryKey()
            .WithColumn("Token").AsString().NotNullable().WithDefaultValue(SystemMethods.NewGuid)
            .WithColumn("TenantId").AsGuid().NotNullable()
            .WithColumn("TmProjectId").AsGuid().NotNullable()
            .WithColumn("ProjectId").AsString().NotNullable()
            .WithColumn("ServerUrl").AsString().NotNullable()
            .WithColumn("UserName").AsString().Nullable()
            .WithColumn("Password").AsString().Nullable()
            .WithColumn("DefectType").AsString().Nullable()
            .WithColumn("RequirementTypes").AsString().Nullable()
            .WithColumn("AccessToken").AsString().Nullable()
            .WithColumn("RefreshToken").AsString().Nullable()
            .WithColumn("ManageTestsInQtest").AsBoolean().WithDefaultValue(false).Nullable();

        // This runs after the table exists because it targets the Id column by schema, table and
        // column name.
        MigrationHelper.AddFastGuidForColumn(this, "tmqtest", "Connections", "Id");

        // A token that is given explicitly must still be unique; inserting a duplicate value
        // fails.
        Create.UniqueConstraint("UC_Token").OnTable("Connections").WithSchema("tmqtest").Column("Token");
    }

    public override void Down()
    {
        // Teardown runs in reverse order: on SQL Server a schema cannot be dropped while it still
        // holds the table, so the schema goes last.
        MigrationHelper.RemoveFastGuidForColumn(this, "tmqtest", "Connections", "Id");
        Delete.UniqueConstraint("UC_Token").FromTable("Connections").InSchema("tmqtest");
        Delete.Table("Connections").InSchema("tmqtest");
        Delete.Schema("tmqtest");
    }
}
