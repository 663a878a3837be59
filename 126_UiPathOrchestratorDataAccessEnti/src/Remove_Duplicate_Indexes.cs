/*
 * Drops five single-column indexes from different tables; Down restores none of them.
 */
using System.Data.Entity.Migrations;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    public sealed partial class Remove_Duplicate_Indexes : DbMigration
    {
        public override void Up()
        {
            // Each index is dropped by name, so Up fails if any of these indexes is already gone.
            DropIndex("dbo.AuditLogs", "IX_UserId");
            DropIndex("dbo.ProcessSchedulesXRobots", "IX_ProcessScheduleId");
            DropIndex("dbo.QueueItemEvents", "IX_QueueItemId");
            DropIndex("dbo.RobotCredentials", "IX_RobotId");
            DropIndex("dbo.RobotsXEnvironments", "IX_EnvironmentId");
        }
        
        public override void Down()
        {
            // duplicate indexes have been removed
        }
    }
}
