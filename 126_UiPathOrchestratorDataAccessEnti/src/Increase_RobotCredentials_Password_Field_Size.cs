/*
 * Entity Framework migration whose Up and Down both alter RobotCredentials.Password to a string
 * column limited to 192 characters.
 */
using System.Data.Entity.Migrations;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    public sealed partial class Increase_RobotCredentials_Password_Field_Size : DbMigration
    {
        public override void Up()
        {
            AlterColumn("dbo.RobotCredentials", "Password", c => c.String(maxLength: 192));
        }

        public override void Down()
        {
            AlterColumn("dbo.RobotCredentials", "Password", c => c.String(maxLength: 192));
        }
    }
}
