/*
 * Gives each job an optional link to a release version: a nullable ReleaseVersionId column, its
 * index and a foreign key.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class JobsReleaseVersionId : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.Jobs", "ReleaseVersionId", c => c.Long());
            CreateIndex("dbo.Jobs", "ReleaseVersionId");
            AddForeignKey("dbo.Jobs", "ReleaseVersionId", "dbo.ReleaseVersions", "Id");
        }
        
        public override void Down()
        {
            // Undoes Up in reverse order, since the key and index depend on the column.
            DropForeignKey("dbo.Jobs", "ReleaseVersionId", "dbo.ReleaseVersions");
            DropIndex("dbo.Jobs", new[] { "ReleaseVersionId" });
            DropColumn("dbo.Jobs", "ReleaseVersionId");
        }
    }
}
