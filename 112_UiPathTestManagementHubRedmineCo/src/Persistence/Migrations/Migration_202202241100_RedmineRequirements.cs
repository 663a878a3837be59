/*
 * Creates the tmredmine.Requirements table, which stores links between Redmine ids and test
 * management requirements per connection and tenant, and drops it again on rollback.
 */
namespace UiPath.TestManagementHub.Redmine.Connector.Persistence.Migrations;

using System.Diagnostics.CodeAnalysis;

using FluentMigrator;

using UiPath.TestManagementHub.Common.Database;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202202241100L)]
[ExcludeFromCodeCoverage]
public class Migration_202202241100_RedmineRequirements : Migration
{
    public override void Up()
    {
        this.Create.Table("Requirements")
            .InSchema("tmredmine")
            .WithColumn("Id").AsGuid().NotNullable().PrimaryKey()
            .WithColumn("ConnectionId").AsGuid().NotNullable()
            .WithColumn("RedmineId").AsInt32().NotNullable()
            .WithColumn("TmRequirementId").AsGuid().Nullable()
            .WithColumn("TmProjectId").AsGuid().Nullable()
            .WithColumn("TenantId").AsGuid().NotNullable();

        // Runs after the table is created, because it targets the table's Id column.
        this.AddFastGuidForColumn("tmredmine", "Requirements", "Id");
    }

    public override void Down()
    {
        // Down undoes the steps of Up in reverse order: it removes the Id column setup first, then
        // drops the table that column belongs to.
        this.RemoveFastGuidForColumn("tmredmine", "Requirements", "Id");

        this.Delete.Table("Requirements")
            .InSchema("tmredmine");
    }
}
