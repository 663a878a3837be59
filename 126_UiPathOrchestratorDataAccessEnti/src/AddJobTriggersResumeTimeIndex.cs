/*
 * Adds a filtered index on JobTriggers.ResumeTime in Up and drops it by name in Down.
 */
using System.Data.Entity.Migrations;
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    public sealed partial class AddJobTriggersResumeTimeIndex : DbMigration
    {
        public override void Up()
        {
            // Raw SQL carries the INCLUDE columns and the WHERE filter, so rows whose ResumeTime
            // is null are left out of the index.
            Sql(@"
                CREATE INDEX IX_JobTriggers_ResumeTime 
                    ON dbo.JobTriggers ([ResumeTime]) 
                    INCLUDE ([Status], [TriggerType])
                    WHERE [ResumeTime] IS NOT NULL");
        }

        public override void Down()
        {
            DropIndex("dbo.JobTriggers", "IX_JobTriggers_ResumeTime");
        }
    }
}
