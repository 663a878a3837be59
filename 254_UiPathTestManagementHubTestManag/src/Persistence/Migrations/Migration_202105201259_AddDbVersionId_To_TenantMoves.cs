/*
 * Adds a required Int64 DbVersionId column to tmcore.TenantMoves; the default of 0 gives existing
 * rows a value when the NOT NULL column is added, and the reverse step is generated automatically.
 */
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202105201259)]
    public class Migration_202105201259_AddDbVersionId_To_TenantMoves : AutoReversingMigration
    {
        public override void Up()
        {
            Create
                .Column("DbVersionId")
                .OnTable("TenantMoves")
                .InSchema("tmcore")
                    .AsInt64()
                    .NotNullable()
                    .WithDefaultValue(0);
        }
    }
}
