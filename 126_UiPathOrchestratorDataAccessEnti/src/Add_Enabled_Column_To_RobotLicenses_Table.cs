/*
 * Adds a non-nullable Enabled flag to dbo.RobotLicenses and enables every existing row; Down drops
 * it.
 */
using System.Data.Entity.Migrations;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    public partial class Add_Enabled_Column_To_RobotLicenses_Table : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.RobotLicenses", "Enabled", c => c.Boolean(nullable: false));
            // Must follow AddColumn, since the column has to exist first.
            Sql("UPDATE [dbo].[RobotLicenses] SET [Enabled] = 1;");
        }
        
        public override void Down()
        {
            DropColumn("dbo.RobotLicenses", "Enabled");
        }
    }
}
