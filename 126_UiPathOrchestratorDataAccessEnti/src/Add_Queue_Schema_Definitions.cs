namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    public sealed partial class Add_Queue_Schema_Definitions : DbMigration, IMigrationMetadata
    {
        public override void Up()
        {
            AddColumn("dbo.QueueDefinitions", "SpecificDataJsonSchema", c => c.String());
            AddColumn("dbo.QueueDefinitions", "OutputDataJsonSchema", c => c.String());
            AddColumn("dbo.QueueDefinitions", "AnalyticsDataJsonSchema", c => c.String());
            AddColumn("dbo.QueueItems", "AnalyticsData", c => c.String());
        }
        
        public override void Down()
        {
            DropColumn("dbo.QueueItems", "AnalyticsData");
            DropColumn("dbo.QueueDefinitions", "AnalyticsDataJsonSchema");
            DropColumn("dbo.QueueDefinitions", "OutputDataJsonSchema");
            DropColumn("dbo.QueueDefinitions", "SpecificDataJsonSchema");
        }
    }
}
