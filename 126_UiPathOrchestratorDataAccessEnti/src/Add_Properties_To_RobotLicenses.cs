/*
 * Adds a nullable, unbounded string column Properties to RobotLicenses, and drops it on rollback.
 */
using System.Data.Entity.Migrations;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    /// <inheritdoc />
    public partial class Add_Properties_To_RobotLicenses : DbMigration
    {
        /// <inheritdoc />
        public override void Up()
        {
            AddColumn("dbo.RobotLicenses", "Properties", c => c.String());
        }

        /// <inheritdoc />
        public override void Down()
        {
            // Dropping the column discards any values stored in it.
            DropColumn("dbo.RobotLicenses", "Properties");
        }
    }
}
