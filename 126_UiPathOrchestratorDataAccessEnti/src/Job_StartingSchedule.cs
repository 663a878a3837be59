/*
 * Links each job to a process schedule through a new nullable foreign key column, indexed alone
 * and together with TenantId and OrganizationUnitId.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class Job_StartingSchedule : DbMigration
    {
        public override void Up()
        {
            // Nullable long, so existing job rows need no value for it.
            AddColumn("dbo.Jobs", "StartingScheduleId", c => c.Long());
            CreateIndex("dbo.Jobs", "StartingScheduleId");
            CreateIndex("dbo.Jobs", new[] { "TenantId", "OrganizationUnitId", "StartingScheduleId" });
            AddForeignKey("dbo.Jobs", "StartingScheduleId", "dbo.ProcessSchedules", "Id");
        }
        
        public override void Down()
        {
            // Down drops the foreign key and both indexes before the column, since SQL Server will
            // not drop a column that a constraint or index still references.
            DropForeignKey("dbo.Jobs", "StartingScheduleId", "dbo.ProcessSchedules");
            DropIndex("dbo.Jobs", new[] { "TenantId", "OrganizationUnitId", "StartingScheduleId" });
            DropIndex("dbo.Jobs", new[] { "StartingScheduleId" });
            DropColumn("dbo.Jobs", "StartingScheduleId");
        }
    }
}
