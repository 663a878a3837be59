/*
 * Adds an AllowedSessions count to Users and fills it in from each user's Type with one SQL
 * update. Down drops the column, and those values are lost.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class Add_Users_Allowed_Sessions : DbMigration
    {
        public override void Up()
        {
            // The default of 0 lets the non-nullable column be added to existing rows before the
            // update below overwrites it.
            AddColumn("dbo.Users", "AllowedSessions", c => c.Int(nullable: false, defaultValue: 0));
            
            // Robot, RobotKey and Unknown users get 1, ExternalUser gets 0, and every other type
            // gets 2.
            Sql(
                $@"
                UPDATE [dbo].[Users]
                SET [AllowedSessions] = CASE [Type]
                    WHEN {(int)UiPath.Orchestrator.Core.DataTypes.UserType.Robot} THEN {1}
                    WHEN {(int)UiPath.Orchestrator.Core.DataTypes.UserType.RobotKey} THEN {1}
                    WHEN {(int)UiPath.Orchestrator.Core.DataTypes.UserType.ExternalUser} THEN {0}
                    WHEN {(int)UiPath.Orchestrator.Core.DataTypes.UserType.Unknown} THEN {1}
                    ELSE {2} END");
        }
        
        public override void Down()
        {
            DropColumn("dbo.Users", "AllowedSessions");
        }
    }
}
