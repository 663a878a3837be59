/*
 * Adds a required integer Type column to dbo.RobotCredentials without any UPDATE for existing
 * rows; Down drops the column again.
 */
using System.Data.Entity.Migrations;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    public partial class Add_Type_To_RobotCredentials : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.RobotCredentials", "Type", c => c.Int(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("dbo.RobotCredentials", "Type");
        }
    }
}
