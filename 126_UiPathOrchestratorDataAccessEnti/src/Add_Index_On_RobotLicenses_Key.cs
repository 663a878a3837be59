/*
 * Adds a nonclustered index on the Key column of RobotLicenses through raw SQL, and drops that
 * index by name when the migration is rolled back.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.Data.Entity.Migrations;
    using System.Resources;

    public sealed partial class Add_Index_On_RobotLicenses_Key : DbMigration
    {
        public override void Up()
        {
            Sql(@"CREATE NONCLUSTERED INDEX [IX_Key] ON [dbo].[RobotLicenses]
                (
	                [Key] ASC
                );");
        }

        public override void Down()
        {
            DropIndex("dbo.RobotLicenses", "IX_Key");
        }
    }
}
