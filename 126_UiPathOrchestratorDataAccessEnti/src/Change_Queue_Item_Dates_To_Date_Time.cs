namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    
    [GeneratedCodeAttribute("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class Change_Queue_Item_Dates_To_Date_Time : DbMigration, IMigrationMetadata
    {
        public override void Up()
        {
            AlterColumn("dbo.QueueItems", "DeferDate", c => c.DateTime());
            AlterColumn("dbo.QueueItems", "DueDate", c => c.DateTime());
            AlterColumn("dbo.QueueItems", "StartProcessing", c => c.DateTime());
            AlterColumn("dbo.QueueItems", "EndProcessing", c => c.DateTime());
            AlterColumn("dbo.QueueProcessingRecords", "ProcessingTime", c => c.DateTime(nullable: false));
        }
        
        public override void Down()
        {
            AlterColumn("dbo.QueueProcessingRecords", "ProcessingTime", c => c.DateTimeOffset(nullable: false, precision: 7));
            AlterColumn("dbo.QueueItems", "EndProcessing", c => c.DateTimeOffset(precision: 7));
            AlterColumn("dbo.QueueItems", "StartProcessing", c => c.DateTimeOffset(precision: 7));
            AlterColumn("dbo.QueueItems", "DueDate", c => c.DateTimeOffset(precision: 7));
            AlterColumn("dbo.QueueItems", "DeferDate", c => c.DateTimeOffset(precision: 7));
        }
        
        string IMigrationMetadata.Id
        {
            get { return "201611111832414_Change_Queue_Item_Dates_To_Date_Time"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }

        private readonly global::System.Resources.ResourceManager Resources = new global::System.Resources.ResourceManager(typeof(UiPath.Orchestrator.DataAccess.EntityFramework.Migrations.Change_Queue_Item_Dates_To_Date_Time));
    }
}
