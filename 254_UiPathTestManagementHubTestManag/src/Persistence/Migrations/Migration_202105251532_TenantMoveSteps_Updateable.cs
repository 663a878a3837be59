/*
 * Adds Updated and UpdatedBy audit columns to tmcore.TenantMoveSteps; Down is derived
 * automatically.
 */
using System;
using FluentMigrator;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202105251532)]
    public class Migration_202105251532_TenantMoveSteps_Updateable : AutoReversingMigration
    {
        public override void Up()
        {
            // The current UTC time default fills Updated on rows already present when the NOT NULL
            // column is added, and on later inserts that omit it.
            Create.Column("Updated").OnTable("TenantMoveSteps").InSchema("tmcore")
                .AsDateTime().NotNullable()
                .WithDefault(SystemMethods.CurrentUTCDateTime);

            Create.Column("UpdatedBy").OnTable("TenantMoveSteps").InSchema("tmcore")
                .AsGuid().Nullable();
        }
    }
}
