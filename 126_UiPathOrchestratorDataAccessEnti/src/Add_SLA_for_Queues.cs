/*
 * Adds a required integer SlaInHours column to QueueDefinitions; Down drops it, discarding any
 * stored values.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class Add_SLA_for_Queues : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.QueueDefinitions", "SlaInHours", c => c.Int(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("dbo.QueueDefinitions", "SlaInHours");
        }
    }
}
