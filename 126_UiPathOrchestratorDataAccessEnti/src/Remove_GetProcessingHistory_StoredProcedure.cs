namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Builders;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Data.Entity.Migrations.Model;
    using UiPath.Orchestrator.DataAccess.EntityFramework.Migrations.Clauses;
    
    [GeneratedCodeAttribute("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class Remove_GetProcessingHistory_StoredProcedure : DbMigration, IMigrationMetadata
    {
        public override void Up()
        {
            DropStoredProcedure("dbo.spGetProcessingHistory");
        }
        
        public override void Down()
        {
            CreateStoredProcedure("dbo.spGetProcessingHistory", p => new
                {
                    ids = p.Long(),
                }, body: TSql.GetSqlFromResouce(
                    "AddQueueItemsOutput",
                    "Alter_GetProcessingHistory_StoredProcedure.sql"));
            
        }
        
        string IMigrationMetadata.Id
        {
            get { return "201611181414450_Remove_GetProcessingHistory_StoredProcedure"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }

        private readonly global::System.Resources.ResourceManager Resources = new global::System.Resources.ResourceManager(typeof(UiPath.Orchestrator.DataAccess.EntityFramework.Migrations.Remove_GetProcessingHistory_StoredProcedure));
    }
}
