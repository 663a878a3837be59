/*
 * Replaces the two Logs indexes with wider ones that sort TimeStamp descending and add
 * OrganizationUnitId and Level as keys; Down restores narrower ascending forms.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class Add_Logs_index : DbMigration
    {
        public override void Up()
        {
            // Both old indexes are dropped first, because the new ones reuse the names IX_Robot
            // and IX_Job.
            DropIndex("dbo.Logs", "IX_Robot");
            DropIndex("dbo.Logs", "IX_Job");

            Sql(@"CREATE NONCLUSTERED INDEX [IX_Robot] ON [dbo].[Logs]
                ([TimeStamp] DESC,
                [OrganizationUnitId] ASC,
                [RobotName] ASC,	            
                [Level] ASC)");

            Sql(@"CREATE NONCLUSTERED INDEX [IX_Job] ON [dbo].[Logs]
                ([TimeStamp] DESC,
                [OrganizationUnitId] ASC,
                [JobKey] ASC,	            
                [Level] ASC)");
        }
        
        public override void Down()
        {
            DropIndex("dbo.Logs", "IX_Job");
            DropIndex("dbo.Logs", "IX_Robot");
            // CreateIndex has no sort-order option, so every key column of the restored indexes is
            // ascending.
            CreateIndex("dbo.Logs", "JobKey", name: "IX_Job");
            CreateIndex("dbo.Logs", new[] { "TimeStamp", "RobotName" }, name: "IX_Robot");
        }
    }
}
