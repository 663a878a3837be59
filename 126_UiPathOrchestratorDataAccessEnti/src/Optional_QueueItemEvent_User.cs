/*
 * Makes QueueItemEvents.UserId optional. Up turns it into a nullable column, and Down makes it
 * required again after removing the rows that would block that.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class Optional_QueueItemEvent_User : DbMigration
    {
        public override void Up()
        {
            // The foreign key and index on UserId are dropped first because SQL Server will not
            // alter a column they depend on.
            DropForeignKey("dbo.QueueItemEvents", "UserId", "dbo.Users");
            DropIndex("dbo.QueueItemEvents", new[] { "UserId" });
            AlterColumn("dbo.QueueItemEvents", "UserId", c => c.Long());
            CreateIndex("dbo.QueueItemEvents", "UserId");
            AddForeignKey("dbo.QueueItemEvents", "UserId", "dbo.Users", "Id");
        }
        
        public override void Down()
        {
            // Rows with no user are deleted first, since the column cannot become non-null while
            // it still holds nulls.
            Sql("DELETE FROM [dbo].[QueueItemEvents] WHERE [UserId] IS NULL");
            
            DropForeignKey("dbo.QueueItemEvents", "UserId", "dbo.Users");
            DropIndex("dbo.QueueItemEvents", new[] { "UserId" });
            AlterColumn("dbo.QueueItemEvents", "UserId", c => c.Long(nullable: false));
            CreateIndex("dbo.QueueItemEvents", "UserId");
            // Unlike the key that Up creates, this one cascades deletes from Users.
            AddForeignKey("dbo.QueueItemEvents", "UserId", "dbo.Users", "Id", cascadeDelete: true);
        }
    }
}
