using System.CodeDom.Compiler;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;
using System.Resources;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using static Clauses.TSql;

    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed class FixProcessSchedules_QueueDefinitionId_Index : DbMigration, IMigrationMetadata
    {
        public override void Up()
        {
            DropIndex("dbo.ProcessSchedules", "IX_QueueDefinitionId");
            Sql("UPDATE dbo.ProcessSchedules SET QueueDefinitionId = NULL WHERE IsDeleted = 1");
            Sql(Indexes.CreateIndex(
                table: "dbo.ProcessSchedules",
                columns: new string[]
                {
                    "QueueDefinitionId",
                    "TenantId",
                    "OrganizationUnitId",
                    "IsDeleted"
                },
                predicate: "QueueDefinitionId IS NOT NULL",
                unique: true,
                name: "IX_QueueDefinitionId",
                clustered: false
                ));
        }

        public override void Down()
        {
            DropIndex("dbo.ProcessSchedules", "IX_QueueDefinitionId");
            Sql(Indexes.CreateIndex(
                table: "dbo.ProcessSchedules",
                columns: new string[]
                {
                    "QueueDefinitionId"
                },
                predicate: "QueueDefinitionId IS NOT NULL AND IsDeleted = 0",
                unique: true,
                name: "IX_QueueDefinitionId",
                clustered: false
                ));
        }

        string IMigrationMetadata.Id
        {
            get { return "201907111018549_FixProcessSchedules_QueueDefinitionId_Index"; }
        }

        string IMigrationMetadata.Source
        {
            get { return null; }
        }

        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }

        readonly ResourceManager Resources = new ResourceManager(typeof(FixProcessSchedules_QueueDefinitionId_Index));
    }
}
