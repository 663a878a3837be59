/*
 * Adds a nullable string column ExecutionSettingsData to the Robots table. Down drops the column
 * and discards any stored values.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class Add_Settings_Per_Robot : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.Robots", "ExecutionSettingsData", c => c.String());
        }
        
        public override void Down()
        {
            DropColumn("dbo.Robots", "ExecutionSettingsData");
        }
    }
}
