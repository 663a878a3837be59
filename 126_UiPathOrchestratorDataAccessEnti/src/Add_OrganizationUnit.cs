/*
 * Adds a required 64-bit OrganizationUnitId column to eleven tables and removes them again on
 * rollback. The designer half of this partial class supplies the migration id and a target model
 * read from embedded resources, with no source model. Only columns change here: no index, foreign
 * key or explicit default is declared for them.
 */
using System.Data.Entity.Migrations;
using UiPath.Orchestrator.DataAccess.EntityFramework.Migrations.Clauses;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    public sealed partial class Add_OrganizationUnit : DbMigration
    {
        #region Methods

        /// <summary>
        /// Every column is non-nullable and no default value is passed, so what existing rows
        /// receive is left to the framework's SQL generator.
        /// </summary>
        public override void Up()
        {
            AddColumn("dbo.AssetValues", "OrganizationUnitId", c => c.Long(nullable: false));
            AddColumn("dbo.Releases", "OrganizationUnitId", c => c.Long(nullable: false));
            AddColumn("dbo.Environments", "OrganizationUnitId", c => c.Long(nullable: false));
            AddColumn("dbo.Robots", "OrganizationUnitId", c => c.Long(nullable: false));
            AddColumn("dbo.Assets", "OrganizationUnitId", c => c.Long(nullable: false));
            AddColumn("dbo.Jobs", "OrganizationUnitId", c => c.Long(nullable: false));
            AddColumn("dbo.ProcessingExceptions", "OrganizationUnitId", c => c.Long(nullable: false));
            AddColumn("dbo.ProcessSchedules", "OrganizationUnitId", c => c.Long(nullable: false));
            AddColumn("dbo.QueueDefinitions", "OrganizationUnitId", c => c.Long(nullable: false));
            AddColumn("dbo.QueueProcessingRecords", "OrganizationUnitId", c => c.Long(nullable: false));
            AddColumn("dbo.Sessions", "OrganizationUnitId", c => c.Long(nullable: false));
        }

        /// <summary>
        /// Drops the same eleven columns in the reverse of Up's order, which returns those tables
        /// to their shape before Up ran.
        /// </summary>
        public override void Down()
        {
            DropColumn("dbo.Sessions", "OrganizationUnitId");
            DropColumn("dbo.QueueProcessingRecords", "OrganizationUnitId");
            DropColumn("dbo.QueueDefinitions", "OrganizationUnitId");
            DropColumn("dbo.ProcessSchedules", "OrganizationUnitId");
            DropColumn("dbo.ProcessingExceptions", "OrganizationUnitId");
            DropColumn("dbo.Jobs", "OrganizationUnitId");
            DropColumn("dbo.Assets", "OrganizationUnitId");
            DropColumn("dbo.Robots", "OrganizationUnitId");
            DropColumn("dbo.Environments", "OrganizationUnitId");
            DropColumn("dbo.Releases", "OrganizationUnitId");
            DropColumn("dbo.AssetValues", "OrganizationUnitId");
        }

        #endregion
    }
}
