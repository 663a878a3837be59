/*
 * Adds the tmcore.Defects sync columns SyncStatus and SyncTimeStamp, then marks every defect that
 * has a matching tmcore.ConnectorDefects row as synced. Up works in order: it creates both
 * columns, then runs a raw SQL update that relies on them. TransactionBehavior.None runs the steps
 * outside a transaction, so a failure in the update leaves the new columns in place.
 */
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    /// <summary>
    /// Create SyncStatus, SyncTimeStamp column in defect table. Set existing defect Sync status as synced.
    /// </summary>

    [Tags("V1"), Tags("Development", "Staging", "Production"), Migration(202209230100, TransactionBehavior.None)]
    [ExcludeFromCodeCoverage] // https://stackoverflow.com/questions/59411626/sonarqube-ignore-certain-classes-or-methods-from-project-coverage
    public class Migration_202209230100_Add_Defect_SyncStatus : Migration
    {
        private const string SyncStatusColumn = "SyncStatus";
        private const string SyncTimeStamp = "SyncTimeStamp";

        public override void Up()
        {
            // NotNullable plus default 0 gives every existing row SyncStatus 0, so the later
            // update only has to set linked defects to 1.
            Create.Column(SyncStatusColumn)
                .OnTable("Defects")
                .InSchema("tmcore")
                .AsInt32()
                .NotNullable()
                .WithDefaultValue(0);

            // Nullable, so defects never synced keep no timestamp.
            Create.Column(SyncTimeStamp)
                .OnTable("Defects")
                .InSchema("tmcore")
                .AsDateTime()
                .Nullable();

            // Must follow both Create.Column calls because the SQL names the new columns.
            AddSyncStatusToExistingDefects();
        }

        public override void Down()
        {
            // Dropping the columns discards every stored sync status and timestamp.
            Delete.Column(SyncStatusColumn)
                .FromTable("Defects")
                .InSchema("tmcore");

            Delete.Column(SyncTimeStamp)
                .FromTable("Defects")
                .InSchema("tmcore");
        }

        /// <summary>
        /// For all the defects linked to a connector defect - set SyncStatus as synced.
        /// </summary>
        private void AddSyncStatusToExistingDefects()
        {
            // The interpolated braces insert literal text: the column constants, the value 1 and
            // tmcore.Defects; the inner join limits the update to defects with a ConnectorDefects
            // row, whose Updated value is copied into SyncTimeStamp.
            Execute.Sql(@$"
                UPDATE defects
                SET {SyncStatusColumn} = {1},
                    {SyncTimeStamp} = defects.[Updated]
                FROM {"tmcore"}.{"Defects"} defects
                    INNER JOIN {"tmcore"}.{"ConnectorDefects"} CD ON defects.Id = CD.DefectId
            ");
        }
    }
}
