/*
 * Adds two nullable long columns, CreatorJobId and ExecutorJobId, to dbo.QueueItems, so existing
 * rows get null in both; Down drops them in reverse order.
 */
using System.Data.Entity.Migrations;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    public partial class Add_Running_JobId : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.QueueItems", "CreatorJobId", c => c.Long());
            AddColumn("dbo.QueueItems", "ExecutorJobId", c => c.Long());
        }

        public override void Down()
        {
            DropColumn("dbo.QueueItems", "ExecutorJobId");
            DropColumn("dbo.QueueItems", "CreatorJobId");
        }
    }
}
