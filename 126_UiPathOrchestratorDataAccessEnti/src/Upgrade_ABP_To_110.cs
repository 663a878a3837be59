/*
 * Renames dbo.AbpUserClaims to UserClaims and widens Users.EmailConfirmationCode from 128 to 328
 * characters.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class Upgrade_ABP_To_110 : DbMigration
    {
        public override void Up()
        {
            RenameTable(name: "dbo.AbpUserClaims", newName: "UserClaims");
            AlterColumn("dbo.Users", "EmailConfirmationCode", c => c.String(maxLength: 328));
        }
        
        public override void Down()
        {
            // Down reverses both steps in mirror order; narrowing to 128 can fail if longer codes
            // have been stored since Up.
            AlterColumn("dbo.Users", "EmailConfirmationCode", c => c.String(maxLength: 128));
            RenameTable(name: "dbo.UserClaims", newName: "AbpUserClaims");
        }
    }
}
