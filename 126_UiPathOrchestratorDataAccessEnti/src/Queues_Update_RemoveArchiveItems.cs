namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class Queues_Update_RemoveArchiveItems : DbMigration
    {
        public override void Up()
        {
            DropColumn("dbo.QueueDefinitions", "ArchiveItems");
        }
        
        public override void Down()
        {
            // Non-nullable with no default given, so EF fills existing rows with false. The values
            // removed by Up are not restored.
            AddColumn("dbo.QueueDefinitions", "ArchiveItems", c => c.Boolean(nullable: false));
        }
    }
}
