/*
 * Adds RiskSlaInMinutes and an optional ReleaseId foreign key with a filtered index to
 * QueueDefinitions, and turns SlaInHours into SlaInMinutes by multiplying stored values by 60.
 * Down reverses each step, dividing by 60.
 */
using System.Data.Entity.Migrations;
using static UiPath.Orchestrator.DataAccess.EntityFramework.Migrations.Clauses.TSql;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    public sealed partial class Add_RiskSla_ReleaseId_Queues : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.QueueDefinitions", "RiskSlaInMinutes", c => c.Int(nullable: false));
            AddColumn("dbo.QueueDefinitions", "ReleaseId", c => c.Long());
            AddForeignKey("dbo.QueueDefinitions", "ReleaseId", "dbo.Releases", "Id");

            // The helper receives the column list, the filter ReleaseId IS NOT NULL and the name
            // IX_ReleaseId, which Down drops by name.
            Sql(Indexes.CreateIndex(
                    "dbo.QueueDefinitions",
                    new[] { "ReleaseId", "TenantId", "OrganizationUnitId", "IsDeleted" },
                    "ReleaseId IS NOT NULL",
                    true,
                    "IX_ReleaseId",
                    false));

            // Stored values are converted from hours to minutes before the column is renamed.
            Sql("UPDATE dbo.QueueDefinitions SET SlaInHours = SlaInHours * 60");
            RenameColumn("dbo.QueueDefinitions", "SlaInHours", "SlaInMinutes");
        }

        public override void Down()
        {
            // The index goes first because it covers ReleaseId, which is dropped below.
            DropIndex("dbo.QueueDefinitions", "IX_ReleaseId");
            DropForeignKey("dbo.QueueDefinitions", "ReleaseId", "dbo.Releases");
            DropColumn("dbo.QueueDefinitions", "ReleaseId");
            DropColumn("dbo.QueueDefinitions", "RiskSlaInMinutes");

            // Values are divided back to hours before the rename; for example 120 becomes 2.
            Sql("UPDATE dbo.QueueDefinitions SET SlaInMinutes = SlaInMinutes / 60");
            RenameColumn("dbo.QueueDefinitions", "SlaInMinutes", "SlaInHours");
        }
    }
}
