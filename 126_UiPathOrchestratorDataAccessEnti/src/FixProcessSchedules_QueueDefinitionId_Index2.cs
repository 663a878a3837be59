namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    using static UiPath.Orchestrator.DataAccess.EntityFramework.Migrations.Clauses.TSql;
    
    public sealed partial class FixProcessSchedules_QueueDefinitionId_Index2 : DbMigration, IMigrationMetadata
    {
        public override void Up()
        {
            DropIndex("dbo.ProcessSchedules", "IX_QueueDefinitionId");
            Sql("UPDATE dbo.ProcessSchedules SET QueueDefinitionId = NULL WHERE IsDeleted = 1");
            Sql(Indexes.CreateIndex("dbo.ProcessSchedules", new[] { "QueueDefinitionId", "TenantId", "OrganizationUnitId", "IsDeleted" }, new[] { "ReleaseId" }, "QueueDefinitionId IS NOT NULL", true, "IX_QueueDefinitionId", false));
        }
        
        public override void Down()
        {
            DropIndex("dbo.ProcessSchedules", "IX_QueueDefinitionId");
            Sql(Indexes.CreateIndex("dbo.ProcessSchedules", new[] { "QueueDefinitionId", "TenantId", "OrganizationUnitId", "IsDeleted" }, null, "QueueDefinitionId IS NOT NULL", true, "IX_QueueDefinitionId", false));
        }
    }
}
