/*
 * Makes the RobotId index on dbo.Sessions unique, so a robot can have at most one session row, and
 * Down restores a non-unique index.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class Added_UiSession_RobotId_UniqueIndex : DbMigration
    {
        public override void Up()
        {
            DropIndex("dbo.Sessions", new[] { "RobotId" });
            // Applying Up fails if duplicate RobotId values already exist.
            CreateIndex("dbo.Sessions", "RobotId", unique: true);
        }
        
        public override void Down()
        {
            DropIndex("dbo.Sessions", new[] { "RobotId" });
            CreateIndex("dbo.Sessions", "RobotId");
        }
    }
}
