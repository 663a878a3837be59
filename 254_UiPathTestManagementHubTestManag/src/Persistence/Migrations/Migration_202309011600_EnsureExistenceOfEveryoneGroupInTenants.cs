/*
 * Adds a group user named Everyone to each tenant the query finds without one. Up runs inside
 * FluentMigrator's connection and transaction. GetTenants loads the missing tenants into a
 * DataTable, and their rows are then passed in batches to InsertEveryoneGroupRecordInUsersTable,
 * which writes each batch as one multi-row INSERT. Tenants that already have the group are
 * filtered out by the query, so a rerun only adds groups that are still missing.
 */
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using FluentMigrator;
using UiPath.Platform.Rbac.Enums;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations;

/// <summary>
/// The tags limit the migration to the V1 set and the listed environments, and the Migration number
/// orders it among the others.
/// </summary>
[Tags(nameof(MigrationTags.V1))]
[Tags(nameof(MigrationTags.Development), nameof(MigrationTags.Staging), nameof(MigrationTags.Production))]
[Migration(202309011600)]
[ExcludeFromCodeCoverage]
public class Migration_202309011600_EnsureExistenceOfEveryoneGroupInTenants : Migration
{
    /// <summary>
    /// Number of rows per INSERT statement; each row adds one SQL parameter.
    /// </summary>
    private const int InsertBatchSize = 100;

    public override void Up()
    {
        Execute.WithConnection(AddEveryoneGroupForAllTenantsWhereNotPresent);
    }

    public override void Down()
    {
        // the created group won't be removed on this migration's down action
        // just because it may have been given multiple roles on production environments;
        // removing it would leave the tenant in an inconsistent state
    }

    private void AddEveryoneGroupForAllTenantsWhereNotPresent(IDbConnection connection, IDbTransaction transaction)
    {
        var tenants = GetTenants(connection, transaction);

        // With 250 tenants, the loop starts at 0, 100 and 200, giving batches of 100, 100 and 50.
        // With no tenants it never runs, so no empty VALUES list is sent.
        for (var batch = 0; batch < tenants.Rows.Count; batch += InsertBatchSize)
        {
            var tenantBatch = tenants.AsEnumerable().Skip(batch).Take(InsertBatchSize);
            InsertEveryoneGroupRecordInUsersTable(tenantBatch, connection, transaction);
        }
    }

    private static void InsertEveryoneGroupRecordInUsersTable(IEnumerable<DataRow> tenantBatch, IDbConnection connection, IDbTransaction transaction)
    {
        const string everyoneGroupName = "Everyone";
        const string internalDatabaseIdentityProviderId = "CE684F6F-5AF3-4E43-8516-1ADAD6E98FC9";

        var sb = new StringBuilder();
        var tenantIds = new List<object>();

        sb.AppendLine(@"
                INSERT INTO [tmusr].[Users] 
                    (UserName,
                     Source,
                     IsActive,
                     IdentityProviderId,
                     IsAdmin,
                     TenantId,
                     HasRequestedAccess,
                     FirstName,
                     ObjectType)
                VALUES");

        // ReSharper disable once JoinDeclarationAndInitializer
        bool first;
        first = true;
        foreach (DataRow t in tenantBatch)
        {
            // A comma goes before every row except the first, which keeps the VALUES list valid.
            if (!first)
            {
                sb.Append(',');
            }

            // Fixed values are written into the SQL text, while each tenant id goes in as a
            // parameter. The placeholder index is read from tenantIds.Count before the id is
            // added, so row n uses @TenantIdn and lines up with position n in the list bound
            // below.
            sb.AppendLine("" +
                $@"
                    ('{everyoneGroupName}',
                     '{string.Empty}',
                      1,
                     '{internalDatabaseIdentityProviderId}',
                      0,
                     @TenantId{tenantIds.Count},
                      0,
                     '{everyoneGroupName}',
                     '{IdentityObjectType.Group.ToString()}'
                )");

            tenantIds.Add(t["TenantId"]);
            first = false;
        }

        using IDbCommand command = connection.CreateCommand();
        // Both commands enlist in the migration's transaction, so the read and the inserts commit
        // or roll back together.
        command.Transaction = transaction;
        command.CommandText = sb.ToString();
        command.CommandType = CommandType.Text;
        for (var i = 0; i < tenantIds.Count; i++)
        {
            var parameter = command.CreateParameter();
            parameter.ParameterName = $"@TenantId{i}";
            parameter.Value = tenantIds[i];
            command.Parameters.Add(parameter);
        }
        command.ExecuteNonQuery();
    }

    private static DataTable GetTenants(IDbConnection connection, IDbTransaction transaction)
    {
        const string everyoneGroupName = "Everyone";

        // The left join keeps tenants with no user named Everyone (U.Id IS NULL), limited to
        // tenants that are not deleted and have an AccountId.
        const string query = @"SELECT T.Id AS TenantId
                FROM
                    tmcore.Tenants T
                LEFT JOIN
                    tmusr.Users U
                ON
                    T.Id = U.TenantId AND U.UserName = '" + everyoneGroupName + @"'
                WHERE
                    U.Id IS NULL and T.IsDeleted = 0 and T.AccountId IS NOT NULL;";
        var currentTenants = new DataTable();
        using IDbCommand command = connection.CreateCommand();
        command.Transaction = transaction;
        command.CommandText = query;
        command.CommandType = CommandType.Text;
        currentTenants.Load(command.ExecuteReader());
        return currentTenants;
    }
}
