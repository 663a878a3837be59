/*
 * Entity Framework migration that adds a TimeZoneId column to ProcessSchedules and then runs a
 * stored SQL script over the schedules; downgrade drops only the column.
 */
using System.Data.Entity.Migrations;
using UiPath.Orchestrator.DataAccess.EntityFramework.Migrations.Clauses;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    public sealed partial class Add_TimeZone_Field_To_ProcessSchedules : DbMigration
    {
        public override void Up()
        {
            // The "UTC" default lets the NOT NULL column be added to a table that already has
            // rows, and the column must exist before the script below can use it.
            AddColumn("dbo.ProcessSchedules", "TimeZoneId", c => c.String(nullable: false, maxLength: 80, defaultValue: "UTC"));

            Sql(TSql.GetSqlFromResouce(@"AddTimeZoneFieldToProcessSchedules", @"Update_Schedules_TimeZones.sql"));
        }

        public override void Down()
        {
            DropColumn("dbo.ProcessSchedules", "TimeZoneId");
        }
    }
}
