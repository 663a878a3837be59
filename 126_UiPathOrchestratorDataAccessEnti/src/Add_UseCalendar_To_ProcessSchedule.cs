/*
 * Up adds a non-nullable UseCalendar flag to ProcessSchedules, and Down drops it.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class Add_UseCalendar_To_ProcessSchedule : DbMigration
    {
        public override void Up()
        {
            // The false default lets the NOT NULL column be added to a table that already holds
            // rows.
            AddColumn("dbo.ProcessSchedules", "UseCalendar", c => c.Boolean(nullable: false, defaultValue: false));
        }
        
        public override void Down()
        {
            DropColumn("dbo.ProcessSchedules", "UseCalendar");
        }
    }
}
