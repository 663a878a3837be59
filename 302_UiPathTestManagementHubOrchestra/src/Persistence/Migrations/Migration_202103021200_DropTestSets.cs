/*
 * Drops the tmorch.TestSets table once the foreign key that TestSetExecutions holds on it is
 * removed; Down rebuilds the table and refills it from execution rows.
 */
using FluentMigrator;

using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.Orchestrator.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202103021200L)]
    public class Migration_202103021200_DropTestSets : Migration
    {
        public override void Up()
        {
            // The referencing foreign key has to go before the table, or SQL Server refuses the
            // drop.
            Delete.ForeignKey("FK_TestSetExecutions_test_set_id_TestSets_id").OnTable("TestSetExecutions")
                .InSchema("tmorch");

            Delete.Table("TestSets").InSchema("tmorch");
        }

        public override void Down()
        {
            Create.Table("TestSets")
                .InSchema("tmorch")
                .WithColumn("Id")
                .AsInt64().NotNullable().PrimaryKey()
                .WithColumn("Name")
                .AsString().Nullable()
                .WithColumn("Description")
                .AsString().Nullable()
                .WithColumn("FolderId")
                .AsInt64().NotNullable()
                .WithColumn("SourceType")
                .AsInt32().NotNullable()
                .WithColumn("TenantId")
                .AsGuid().NotNullable();
                
            // Builds one row per distinct TestSetId, folder and tenant in TestSetExecutions. The
            // join on Folders.Id turns the execution's Guid FolderId back into the folder's
            // integer FolderId, which the Int64 column needs. Name and Description stay null and
            // SourceType is 0. A TestSetId seen with two folders or tenants would produce two rows
            // with one Id and break the primary key.
            Execute.Sql(@"
                         INSERT INTO [tmorch].[TestSets] (Id, FolderId, TenantId, SourceType)
                         SELECT te.[TestSetId],
                                f.[FolderId],
                                te.[TenantId],
                                0
                         FROM [tmorch].[TestSetExecutions] te
                         JOIN [tmorch].[Folders] f
                         ON  te.FolderId = f.Id
                         GROUP BY te.[TestSetId], f.[FolderId], te.[TenantId]
                        ");

            // The key is added after the insert, so the execution rows already have their TestSets
            // rows when it is created.
            MigrationHelper.CreateFk(this, "tmorch", "FK_TestSetExecutions_test_set_id_TestSets_id", "TestSetExecutions", "TestSetId", "TestSets", "Id", true);
        }
    }
}
