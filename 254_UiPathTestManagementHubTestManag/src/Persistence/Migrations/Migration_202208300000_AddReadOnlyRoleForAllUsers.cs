/*
 * Grants the "Read Only" role, as a ResourceUserRoles row, to every user or group holding a
 * non-deleted role on a Project resource, and Down removes that role's rows again. Up looks up the
 * role id and reads one row per tenant, resource and user or group. It then deletes the existing
 * read-only Project grants and inserts one new grant per row read, sending the inserts in batches
 * of 100. Both steps go through Execute.WithConnection, so every query runs on the connection and
 * transaction FluentMigrator passes in. If the role name matches no row or more than one, neither
 * step changes anything.
 */
using FluentMigrator;
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Extensions;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations;

/// <summary>
/// With a tag-filtered runner, these tags decide where the migration applies; the migration number
/// orders it among other migrations, and TransactionBehavior.Default runs it inside a transaction.
/// </summary>
[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202208300000, TransactionBehavior.Default)]
[ExcludeFromCodeCoverage]
public class Migration_202208300000_AddReadOnlyRoleForAllUsers : Migration
{
    private const string TableName = "ResourceUserRoles";
    private const string SchemaName = "rbac";
    /// <summary>
    /// Alias for MAX(UserType) in the read query, reused to fetch that column from each returned
    /// row.
    /// </summary>
    private const string MaxUserType = nameof(MaxUserType);

    public override void Up()
    {
        Execute.WithConnection(InsertReadonlyRoleForAllUsers);
    }

    public override void Down() => Execute.WithConnection(DeleteReadonlyRoleForAllUsers);

    private void InsertReadonlyRoleForAllUsers(IDbConnection connection, IDbTransaction transaction)
    {
        var readOnlyRoleId = FindReadOnlyRoleId(connection, transaction);

        // An empty id means the role was missing or ambiguous, so the method returns before
        // touching the table.
        if (string.IsNullOrWhiteSpace(readOnlyRoleId))
        {
            return;
        }

        // This read must precede the delete, so a live read-only grant is read back and re-inserted.
        // GROUP BY keeps one row per user or group, so no grant is inserted a second time.
        var dataTable = FindResourceUserRolesTable(connection, transaction);

        // With no Project grants to copy, returning before the delete leaves the existing
        // read-only grants in place.
        if (dataTable == null || dataTable.Rows.Count == 0)
        {
            return;
        }

        //delete read only role to avoid duplicates
        ExecuteSql(connection, transaction, $"DELETE FROM [{SchemaName}].[{TableName}] where RoleId = '{EscapeSqlLiteral(readOnlyRoleId)}' and {nameof(UserRoleTable.ResourceType)} = '{ObjectType.Project}'");

        var queries = GenerateQueries(dataTable, readOnlyRoleId);

        const int batchSize = 100;

        var queryBuilder = new StringBuilder();

        // Each batch's statements are joined into one command text and run in a single round trip;
        // clearing the builder afterwards keeps the next batch from resending earlier inserts.
        foreach (var batch in queries.Batch(batchSize))
        {
            batch.ForEach(query => queryBuilder.AppendLine(query));
            ExecuteSql(connection, transaction, queryBuilder.ToString());
            queryBuilder.Clear();
        }
    }

    private DataTable FindResourceUserRolesTable(IDbConnection connection, IDbTransaction transaction)
    {
        var query = $@"SELECT DISTINCT 
                {nameof(UserRoleTable.TenantId)},
                {nameof(UserRoleTable.ResourceType)},
                {nameof(UserRoleTable.ResourceId)},
                {nameof(UserRoleTable.UserOrGroupId)},
                MAX({nameof(UserRoleTable.UserType)}) as {MaxUserType}
            FROM
                {SchemaName}.{TableName} WITH(NOLOCK)
            WHERE 
                {nameof(UserRoleTable.ResourceType)} = '{ObjectType.Project}'
                AND ({nameof(UserRoleTable.Deleted)} is NULL 
                OR {nameof(UserRoleTable.Deleted)} = 0)
            GROUP BY
                {nameof(UserRoleTable.TenantId)},
                {nameof(UserRoleTable.ResourceType)},
                {nameof(UserRoleTable.ResourceId)},
                {nameof(UserRoleTable.UserOrGroupId)}";

        var dataTable = new DataTable();

        using (var command = connection.CreateCommand())
        {
            command.Transaction = transaction;
            command.CommandText = query;
            command.CommandType = CommandType.Text;
            dataTable.Load(command.ExecuteReader());
        }

        return dataTable;
    }

    private string FindReadOnlyRoleId(IDbConnection connection, IDbTransaction transaction)
    {
        var query = @"SELECT
                Id
            FROM 
                rbac.Roles R WITH(NOLOCK)
            WHERE
                Name = 'Read Only'";

        var dataTable = new DataTable();

        using (var command = connection.CreateCommand())
        {
            command.Transaction = transaction;
            command.CommandText = query;
            command.CommandType = CommandType.Text;
            dataTable.Load(command.ExecuteReader());
        }

        // Zero rows, or several roles sharing the name, both yield an empty id.
        if (dataTable.Rows.Count != 1)
        {
            return string.Empty;
        }

        return dataTable.Rows[0]["Id"].ToString();
    }

    private List<string> GenerateQueries(DataTable resourceUserRolesTable, string readOnlyRoleId)
    {
        var sqlQueries = new List<string>();

        var stringBuilder = new StringBuilder();

        foreach (DataRow row in resourceUserRolesTable.Rows)
        {
            // The shared builder holds only this row's statement, because it is cleared right
            // after each copy.
            InsertReadonlyRoleQuery(row, stringBuilder, readOnlyRoleId);
            sqlQueries.Add(stringBuilder.ToString());
            stringBuilder.Clear();
        }

        return sqlQueries;
    }

    private void InsertReadonlyRoleQuery(DataRow dataRow, StringBuilder queryBuilder, string readOnlyRoleId)
    {
        var tenantId = dataRow[nameof(UserRoleTable.TenantId)].ToString();
        var resourceType = dataRow[nameof(UserRoleTable.ResourceType)].ToString();
        var resourceId = dataRow[nameof(UserRoleTable.ResourceId)].ToString();
        var userOrGroupId = dataRow[nameof(UserRoleTable.UserOrGroupId)].ToString();
        // Kept as object because a NULL column comes back as DBNull, whose ToString gives an empty
        // string, so the insert writes '' for it.
        var userType = dataRow[MaxUserType];

        queryBuilder.AppendLine($@"
            INSERT INTO [{SchemaName}].[{TableName}] 
            (
                [{nameof(UserRoleTable.TenantId)}],
                [{nameof(UserRoleTable.ResourceType)}],
                [{nameof(UserRoleTable.ResourceId)}],
                [{nameof(UserRoleTable.UserOrGroupId)}],
                [{nameof(UserRoleTable.UserType)}],
                [{nameof(UserRoleTable.RoleId)}],
                [{nameof(UserRoleTable.Created)}],
                [{nameof(UserRoleTable.CreatedBy)}],
                [{nameof(UserRoleTable.Updated)}],
                [{nameof(UserRoleTable.UpdatedBy)}]
            )
            VALUES 
            (
                '{EscapeSqlLiteral(tenantId)}',
                '{EscapeSqlLiteral(resourceType)}',
                '{EscapeSqlLiteral(resourceId)}',
                '{EscapeSqlLiteral(userOrGroupId)}',
                '{EscapeSqlLiteral(userType?.ToString())}',
                '{EscapeSqlLiteral(readOnlyRoleId)}',
                GETUTCDATE(),
                '{Guid.Empty}',
                GETUTCDATE(),
                '{Guid.Empty}'
            );");
    }

    /// <summary>
    /// Doubles each single quote so a value stays inside its quoted literal, e.g. O'Neil becomes
    /// O''Neil; null stays null and interpolates as an empty string.
    /// </summary>
    private static string EscapeSqlLiteral(string value) => value?.Replace("'", "''");

    private void ExecuteSql(IDbConnection connection, IDbTransaction transaction, string query)
    {
        using var command = connection.CreateCommand();
        command.CommandText = query;
        command.CommandType = CommandType.Text;
        command.Transaction = transaction;
        command.ExecuteNonQuery();
    }

    private void DeleteReadonlyRoleForAllUsers(IDbConnection connection, IDbTransaction transaction)
    {
        var readOnlyRoleId = FindReadOnlyRoleId(connection, transaction);

        if (string.IsNullOrWhiteSpace(readOnlyRoleId))
        {
            return;
        }

        // Unlike the delete in Up, this one has no ResourceType filter, so read-only grants on
        // every resource type are removed.
        ExecuteSql(connection, transaction, $"DELETE FROM [{SchemaName}].[{TableName}] where RoleId = '{EscapeSqlLiteral(readOnlyRoleId)}'");
    }
}
