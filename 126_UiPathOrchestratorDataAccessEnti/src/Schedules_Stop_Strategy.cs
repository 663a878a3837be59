/*
 * Adds a non-nullable integer StopStrategy column to dbo.ProcessSchedules, and Down drops it.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class Schedules_Stop_Strategy : DbMigration
    {
        public override void Up()
        {
            // The default of 2 fills rows that already exist, because a non-nullable column needs
            // a value for them.
            AddColumn("dbo.ProcessSchedules", "StopStrategy", c => c.Int(nullable: false, defaultValue: 2));
        }
        
        public override void Down()
        {
            DropColumn("dbo.ProcessSchedules", "StopStrategy");
        }
    }
}
