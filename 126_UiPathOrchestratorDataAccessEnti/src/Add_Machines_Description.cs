/*
 * Adds a nullable Description column of at most 500 characters to Machines, and Down drops it
 * again.
 */
using System.Data.Entity.Migrations;
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    public sealed partial class Add_Machines_Description : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.Machines", "Description", c => c.String(maxLength: 500));
        }
        
        public override void Down()
        {
            DropColumn("dbo.Machines", "Description");
        }
    }
}
