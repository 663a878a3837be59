using System.CodeDom.Compiler;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;
using System.Resources;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed class JobsStopStrategy : DbMigration, IMigrationMetadata
    {
        public override void Up()
        {
            AddColumn("dbo.Jobs", "StopStrategy", c => c.Int(nullable: false));
        }

        public override void Down()
        {
            DropColumn("dbo.Jobs", "StopStrategy");
        }

        string IMigrationMetadata.Id
        {
            get { return "201907271313288_JobsStopStrategy"; }
        }

        string IMigrationMetadata.Source
        {
            get { return null; }
        }

        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }

        readonly ResourceManager Resources = new ResourceManager(typeof(JobsStopStrategy));
    }
}
