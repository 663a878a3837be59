using System.CodeDom.Compiler;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;
using System.Resources;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed class Reorganize_RobotLicenses_Unique_Index : DbMigration, IMigrationMetadata
    {
        public override void Up()
        {
            DropIndex("dbo.RobotLicenses", "IX_Unique_Robot");
            CreateIndex("dbo.RobotLicenses", new[] { "TenantId", "RobotType", "Key", "Scope", "RobotId" }, unique: true, name: "IX_Unique_Robot");
            DropIndex("dbo.RobotLicenses", "IX_RobotId");
            Sql(@"CREATE NONCLUSTERED INDEX [IX_RobotId_Scope] ON [dbo].[RobotLicenses]
                (
	                [RobotId] ASC,
	                Scope ASC
                )
                WHERE RobotId IS NOT NULL");
        }
        
        public override void Down()
        {
            DropIndex("dbo.RobotLicenses", "IX_Unique_Robot");
            CreateIndex("dbo.RobotLicenses", new[] { "RobotId", "RobotType", "Key", "Scope", "TenantId" }, unique: true, name: "IX_Unique_Robot");
            DropIndex("dbo.RobotLicenses", "IX_RobotId_Scope");
            CreateIndex("dbo.RobotLicenses", new[] { "RobotId" }, name: "IX_RobotId");
        }

        string IMigrationMetadata.Id
        {
            get { return "201905240620299_Reorganize_RobotLicenses_Unique_Index"; }
        }

        string IMigrationMetadata.Source
        {
            get { return null; }
        }

        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }

        private readonly ResourceManager Resources = new ResourceManager(typeof(Reorganize_RobotLicenses_Unique_Index));
    }
}
