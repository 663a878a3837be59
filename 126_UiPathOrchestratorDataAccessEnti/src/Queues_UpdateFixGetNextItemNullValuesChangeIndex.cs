/*
 * Rebuilds the queue item lookup index under the same name with a different column set; Down
 * restores the earlier five-column form.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class Queues_UpdateFixGetNextItemNullValuesChangeIndex : DbMigration
    {
        public override void Up()
        {
            // The drop must come first because the replacement index keeps the name
            // IX_QueueItems_GetNextItem.
            DropIndex("dbo.QueueItems", "IX_QueueItems_GetNextItem");
            CreateIndex("dbo.QueueItems", new[] { "Priority", "DueDate", "Id" }, name: "IX_QueueItems_GetNextItem");
        }
        
        public override void Down()
        {
            DropIndex("dbo.QueueItems", "IX_QueueItems_GetNextItem");
            CreateIndex("dbo.QueueItems", new[] { "QueueDefinitionId", "Status", "DeferDate", "DueDate", "Priority" }, name: "IX_QueueItems_GetNextItem");
        }
    }
}
