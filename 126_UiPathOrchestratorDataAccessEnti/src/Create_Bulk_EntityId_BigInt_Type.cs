/*
 * Creates a SQL Server table type holding a single BIGINT EntityId column; its primary key rejects
 * duplicate ids. Down drops the type.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.Data.Entity.Migrations;

    public partial class Create_Bulk_EntityId_BigInt_Type : DbMigration
    {
        public override void Up()
        {
            Sql(@"CREATE TYPE [dbo].[BulkEntityId] AS TABLE (EntityId BIGINT NOT NULL PRIMARY KEY)");
        }

        public override void Down()
        {
            Sql("DROP TYPE [dbo].[BulkEntityId]");
        }
    }
}
