using Abp.Zero.EntityFramework;
using System.Data.Entity.Migrations;
using UiPath.Orchestrator.DataAccess.EntityFramework.Migrations.Clauses;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;

    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed class Add_QueueDefinitions_ReleaseId_Index : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(Add_QueueDefinitions_ReleaseId_Index));

        public override void Up()
        {
            Sql(TSql.Indexes.CreateIndex("dbo.QueueDefinitions", new[]{ "ReleaseId" }, new[] { "TenantId", "OrganizationUnitId", "SlaInMinutes" }, "IsDeleted = 0 AND ReleaseId IS NOT NULL", ignoreDupKey: false, name: "IX_ReleaseId"));
        }

        public override void Down()
        {
            DropIndex("dbo.QueueDefinitions", "IX_ReleaseId");
        }
        
        string IMigrationMetadata.Id
        {
            get { return "201909202028405_Add_QueueDefinitions_ReleaseId_Index"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
    }
}
