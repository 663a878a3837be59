/*
 * Adds a filtered unique index on tmcore.TenantMoves over TenantId and Role that covers only rows
 * whose State equals TenantMoveState.Running, so a tenant can hold at most one running move per
 * role while rows in any other state may repeat; Down drops the index by name.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;
using FluentMigrator.SqlServer;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202105141520)]
    [ExcludeFromCodeCoverage]
    public class Migration_202105141520_Unique_TenantMove_PerTenant : Migration
    {
        public override void Up()
        {
            // The filter compares against the enum cast to int because State is stored as Int32,
            // so changing that enum value would leave the index filtering on the old number.
            Create.Index("UQ_TenantMoves_TenantId_OnlyRunning")
                    .OnTable("TenantMoves")
                    .InSchema("tmcore")
                    .OnColumn("TenantId").Ascending()
                    .OnColumn("Role").Ascending()
                    .WithOptions().Unique()
                    .WithOptions()
                    .Filter($"State = {(int)TestManagementHub.TestManagement.Abstractions.Enums.TenantMoveState.Running}");
        }

        public override void Down()
        {
            Delete.Index("UQ_TenantMoves_TenantId_OnlyRunning").OnTable("TenantMoves").InSchema("tmcore");
        }
    }
}
