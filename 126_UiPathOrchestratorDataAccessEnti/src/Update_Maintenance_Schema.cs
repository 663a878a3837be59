/*
 * Renames counter names stored as text inside the Value of the Maintenance setting row, running
 * one REPLACE update per mapping. Down applies the same mappings with from and to swapped.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.Collections.Generic;
    using System.Data.Entity.Migrations;
    
    public partial class Update_Maintenance_Schema : DbMigration
    {
        private const string UpdateMaintenanceSql = "UPDATE [dbo].[Settings] SET [Value] = REPLACE([Value], '{0}', '{1}') WHERE [Name] = 'Maintenance'";
        /// <summary>
        /// Each pair maps an old name to a new one. SchedulesFired also occurs inside
        /// SystemSchedulesFired, but replacing it there also gives SystemTriggersSkipped, so the
        /// order of the list does not change the result.
        /// </summary>
        private static readonly List<(string from, string to)> MaintenanceColumnMappings = new List<(string from, string to)>
        {
            ("JobsStopped", "JobStopsAttempted"),
            ("JobsKilled", "JobKillsAttempted"),
            ("SystemSchedulesFired", "SystemTriggersSkipped"),
            ("SchedulesFired", "TriggersSkipped")
        };

        public override void Up()
        {
            foreach (var mapping in MaintenanceColumnMappings)
            {
                Sql(string.Format(UpdateMaintenanceSql, mapping.from, mapping.to));
            }
        }
        
        public override void Down()
        {
            foreach (var mapping in MaintenanceColumnMappings)
            {
                Sql(string.Format(UpdateMaintenanceSql, mapping.to, mapping.from));
            }
        }
    }
}
