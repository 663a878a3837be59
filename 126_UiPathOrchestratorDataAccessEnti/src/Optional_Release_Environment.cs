/*
 * Makes a release's EnvironmentId optional and drops cascade delete from its foreign key; Down
 * restores both.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class Optional_Release_Environment : DbMigration
    {
        public override void Up()
        {
            // The key and index are dropped before AlterColumn and rebuilt after it, so nothing
            // references the column while its nullability changes.
            DropForeignKey("dbo.Releases", "EnvironmentId", "dbo.Environments");
            DropIndex("dbo.Releases", new[] { "EnvironmentId" });
            AlterColumn("dbo.Releases", "EnvironmentId", c => c.Long());
            CreateIndex("dbo.Releases", "EnvironmentId");
            AddForeignKey("dbo.Releases", "EnvironmentId", "dbo.Environments", "Id");
        }
        
        public override void Down()
        {
            DropForeignKey("dbo.Releases", "EnvironmentId", "dbo.Environments");
            DropIndex("dbo.Releases", new[] { "EnvironmentId" });
            // Fails if any release has a null EnvironmentId by then.
            AlterColumn("dbo.Releases", "EnvironmentId", c => c.Long(nullable: false));
            CreateIndex("dbo.Releases", "EnvironmentId");
            AddForeignKey("dbo.Releases", "EnvironmentId", "dbo.Environments", "Id", cascadeDelete: true);
        }
    }
}
