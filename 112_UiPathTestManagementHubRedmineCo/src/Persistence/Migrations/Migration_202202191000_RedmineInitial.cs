/*
 * Builds the tmredmine schema and its Connections table, with one row per linked Redmine project
 * holding the server address, optional credentials, the Redmine and Test Manager project ids,
 * tenant, tracker types, polling interval and a generated token. Up creates the schema first
 * because the table and the constraint live in it, and Down undoes each step in reverse order.
 */
using FluentMigrator;
using System.Diagnostics.CodeAnalysis;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.Redmine.Connector.Persistence.Migrations;
[ExcludeFromCodeCoverage]
[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202202191000)]
public class Migration_202202191000_RedmineInitial : Migration
{
    public override void Up()
    {
        Create.Schema("tmredmine");

        Create.Table("Connections")
            .InSchema("tmredmine")
            .WithColumn("Id").AsGuid().NotNullable().PrimaryKey()
            .WithColumn("ServerUrl").AsString().NotNullable()
            .WithColumn("UserName").AsString().Nullable()
            .WithColumn("Password").AsString().Nullable()
            .WithColumn("ProjectIdentifier").AsString().NotNullable()
            .WithColumn("TmProjectId").AsGuid().NotNullable()
            .WithColumn("ProjectId").AsInt32().NotNullable()
            .WithColumn("TenantId").AsGuid().NotNullable()
            .WithColumn("DefectType").AsString().Nullable()
            .WithColumn("RequirementType").AsString().Nullable()
            .WithColumn("PollingInterval").AsInt32().NotNullable()
            .WithColumn("Token").AsString().NotNullable().WithDefaultValue(SystemMethods.NewGuid);

        MigrationHelper.AddFastGuidForColumn(this, "tmredmine", "Connections", "Id");

        Create.UniqueConstraint("UC_Token")
            .OnTable("Connections")
            .WithSchema("tmredmine")
            .Column("Token");
    }

    public override void Down()
    {
        // Teardown runs in the reverse order of Up, because the schema can only be dropped once
        // the table in it is gone.
        MigrationHelper.RemoveFastGuidForColumn(this, "tmredmine", "Connections", "Id");
        Delete.UniqueConstraint("UC_Token").FromTable("Connections").InSchema("tmredmine");
        Delete.Table("Connections").InSchema("tmredmine");
        Delete.Schema("tmredmine");
    }
}
