/*
 * Adds a TenantId column to the tenant move steps table and fills it from each step's parent
 * tenant move. Up first creates the column, then runs an UPDATE joined to the tenant moves table;
 * Down only drops the column.
 */
using UiPath.TestManagementHub.TestManagement.Domain;
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations;

[Tags(MigrationTags.V1)]
[Tags(MigrationTags.Development, MigrationTags.Staging, MigrationTags.Production)]
[Migration(202212221000)]
[ExcludeFromCodeCoverage]
public class Migration_202212221000_AddAndUpdateColumnTenantId_To_TenantMoveSteps : Migration
{
    public override void Up()
    {
        // The Guid.Empty default lets a NOT NULL column be added while rows already exist; the
        // update below then overwrites it with the real tenant.
        Create.Column(nameof(TenantMoveStepEntity.TenantId)).OnTable("TenantMoveSteps").InSchema("tmcore").AsGuid().WithDefaultValue(Guid.Empty).NotNullable();

        // Each step takes the TenantId of the move row its TenantMoveId points to; a step with no
        // matching move is skipped by the inner join and keeps Guid.Empty.
        var updateTenantIdSqlQuery = $@"
                UPDATE [TMS]    
                SET [TMS].[TenantId] = [TM].[TenantId]
                FROM [tmcore].[{MigrationConfig.TABLE_TENANT_MOVE_STEPS}] AS TMS
                INNER JOIN [tmcore].[{MigrationConfig.TABLE_TENANT_MOVES}] AS TM
                ON [TMS].[TenantMoveId] = [TM].[Id]";

        Execute.Sql(updateTenantIdSqlQuery);
    }

    public override void Down()
    {
        Delete.Column(nameof(TenantMoveStepEntity.TenantId)).FromTable("TenantMoveSteps").InSchema("tmcore");
    }
}
