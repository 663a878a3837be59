/*
 * Changes the unique IX_QueueDefinition index on dbo.QueueDefinitions so that TenantId is part of
 * the key, and Down puts back the narrower key.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class AddTenantToQueueDefinitionIndex : DbMigration
    {
        public override void Up()
        {
            // The key columns change, so the old index is removed before a new one is created
            // under the same name.
            DropIndex("dbo.QueueDefinitions", "IX_QueueDefinition");
            // With TenantId in the key, two tenants can each have a queue with the same Name and
            // DeletionTime without breaking uniqueness.
            CreateIndex("dbo.QueueDefinitions", new[] { "Name", "TenantId", "DeletionTime" }, unique: true, name: "IX_QueueDefinition");
        }
        
        public override void Down()
        {
            DropIndex("dbo.QueueDefinitions", "IX_QueueDefinition");
            // Rolling back fails if rows in different tenants share Name and DeletionTime.
            CreateIndex("dbo.QueueDefinitions", new[] { "Name", "DeletionTime" }, unique: true, name: "IX_QueueDefinition");
        }
    }
}
