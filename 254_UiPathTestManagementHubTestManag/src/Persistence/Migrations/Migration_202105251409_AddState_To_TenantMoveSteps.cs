/*
 * Adds a nullable string State column to tmcore.TenantMoveSteps, so existing step rows simply get
 * null; the auto-reversing base derives the column removal for Down.
 */
using System;
using FluentMigrator;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202105251409)]
    public class Migration_202105251409_AddState_To_TenantMoveSteps : AutoReversingMigration
    {
        public override void Up()
        {
            Create
                .Column("State")
                .OnTable("TenantMoveSteps")
                .InSchema("tmcore")
                .AsString()
                .Nullable();
        }
    }
}
