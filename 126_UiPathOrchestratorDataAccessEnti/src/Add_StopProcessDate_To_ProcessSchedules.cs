/*
 * Up adds a nullable StopProcessDate column to ProcessSchedules, and Down drops it along with any
 * values stored in it.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class Add_StopProcessDate_To_ProcessSchedules : DbMigration
    {
        public override void Up()
        {
            // No nullable argument is given, so the column allows NULL and existing rows get NULL.
            AddColumn("dbo.ProcessSchedules", "StopProcessDate", c => c.DateTime());
        }
        
        public override void Down()
        {
            DropColumn("dbo.ProcessSchedules", "StopProcessDate");
        }
    }
}
