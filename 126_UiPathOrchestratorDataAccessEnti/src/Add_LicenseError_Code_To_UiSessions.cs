/*
 * Adds an integer LicenseErrorCode column to the dbo.Sessions table with no nullability constraint
 * given; Down drops it and its values.
 */
using System.Data.Entity.Migrations;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    public partial class Add_LicenseError_Code_To_UiSessions : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.Sessions", "LicenseErrorCode", c => c.Int());
        }
        
        public override void Down()
        {
            DropColumn("dbo.Sessions", "LicenseErrorCode");
        }
    }
}
