/*
 * Adds a nullable IsVisible bit column to dbo.Robots; existing rows read NULL until set, and Down
 * drops the column together with its values.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class Add_IsVisible_Property_On_Robot_Table : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.Robots", "IsVisible", c => c.Boolean());
        }
        
        public override void Down()
        {
            DropColumn("dbo.Robots", "IsVisible");
        }
    }
}
