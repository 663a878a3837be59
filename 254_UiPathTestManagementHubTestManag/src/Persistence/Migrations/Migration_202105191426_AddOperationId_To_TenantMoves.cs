/*
 * Adds a required OperationId Guid to tmcore.TenantMoves with a unique constraint, so no two moves
 * share an operation id; as an AutoReversingMigration its Down is derived from these expressions.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202105191426)]
    public class Migration_202105191426_AddOperationId_To_TenantMoves : AutoReversingMigration
    {
        public override void Up()
        {
            // NotNullable with no default, so adding this column fails if TenantMoves already
            // holds rows.
            Create
                .Column("OperationId")
                .OnTable("TenantMoves")
                .InSchema("tmcore")
                .AsGuid()
                .NotNullable();

            Create
                .UniqueConstraint("UQ_TenantMoves_OperationId")
                .OnTable("TenantMoves")
                .WithSchema("tmcore")
                .Columns("OperationId");
        }
    }
}
