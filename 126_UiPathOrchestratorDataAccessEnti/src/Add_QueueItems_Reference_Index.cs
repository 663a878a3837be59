/*
 * Adds a non-unique index on queue items, keyed by queue definition id and then reference, and
 * Down drops it by name. Queries that filter on the queue definition alone can also use it because
 * of this column order.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class Add_QueueItems_Reference_Index : DbMigration
    {
        public override void Up()
        {
            CreateIndex("dbo.QueueItems", new[] { "QueueDefinitionId", "Reference" }, name: "IX_OData_Reference");
        }
        
        public override void Down()
        {
            DropIndex("dbo.QueueItems", "IX_OData_Reference");
        }
    }
}
