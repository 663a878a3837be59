/*
 * Gives each tenant its own copy of a non-static, tenant-owned role that is assigned in
 * resource-user-role rows of a different tenant. Up runs UpdateRoleTenantInfo on the migration's
 * connection and transaction. It first reads every distinct pair of role and assignment tenant
 * where the two tenants differ. For each pair it then inserts a cloned role under the assignment's
 * tenant, copies the source role's permissions to the clone, and repoints that tenant's
 * assignments to the clone. The steps must run in this order because the clone's id comes from the
 * insert and is used by the two later steps.
 */
using System.Data;
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations;

[ExcludeFromCodeCoverage]
[Migration(202307200800)]
[Tags(MigrationTags.V1, "Development", "Staging", "Production")]
public class Migration_202307200800_UpdateRolesForExistingTenants : Migration
{
    /// <summary>
    /// Schema shared by every statement here; it is interpolated straight into the SQL text.
    /// </summary>
    private const string SchemaName = "rbac";

    public override void Up()
    {
        // Execute.WithConnection hands the callback the connection and transaction that
        // FluentMigrator uses for this migration, so every read and write below runs inside that
        // one transaction.
        Execute.WithConnection(UpdateRoleTenantInfo);
    }

    public override void Down()
    {
    }

    private void UpdateRoleTenantInfo(IDbConnection connection, IDbTransaction transaction)
    {
        // The whole result set is loaded into a DataTable before any writes, so the reader is
        // closed before the inserts and updates reuse the same connection.
        var roles = FindDuplicateRoles(connection, transaction);
        foreach (DataRow role in roles.Rows)
        {
            // One source role used in two other tenants yields two rows and two clones: role R of
            // tenant A assigned in tenants B and C produces one clone for B and another for C.
            var newRoleId = InsertNewRole(role, connection, transaction);
            InsertNewRolePermissions(role, connection, transaction, newRoleId);
            UpdateResourceUserRolesTable(role, connection, transaction, newRoleId);
        }
    }

    private static DataTable FindDuplicateRoles(IDbConnection connection, IDbTransaction transaction)
    {
        // Only roles that have a TenantId and IsStatic = 0 qualify, so static roles and
        // tenant-less roles stay shared. DISTINCT collapses many assignments of the same role in
        // the same tenant into one row, so each role and tenant pair is cloned once.
        var sqlQuery = $@"SELECT DISTINCT UR.RoleId, UR.TenantId
            FROM 
                [{SchemaName}].[ResourceUserRoles] UR WITH (NOLOCK) 
                INNER JOIN [{SchemaName}].[Roles] R WITH(NOLOCK) 
                    ON R.Id = UR.RoleId
            WHERE
                R.TenantId IS NOT NULL AND
                R.IsStatic = 0 AND
                R.TenantId <> UR.TenantId";

        var dataTable = new DataTable();
        using (var command = connection.CreateCommand())
        {
            command.Transaction = transaction;
            command.CommandText = sqlQuery;
            command.CommandType = CommandType.Text;
            dataTable.Load(command.ExecuteReader());
        }

        return dataTable;
    }

    private Guid InsertNewRole(DataRow role, IDbConnection connection, IDbTransaction transaction)
    {
        // The id is fetched first so it can be written into the clone and then returned for the
        // permission and assignment steps.
        var newRoleId = GetFastGuidForRoleTable(connection, transaction);
        // This INSERT ... SELECT has no column list, so the select list must match the table's
        // column order. It writes the new id, the copied name and description, the assignment's
        // tenant, the current UTC time with Guid.Empty for the created and updated stamps, and
        // then the copied deletion, static and resource-type values.
        var sqlQuery = $@"
            INSERT INTO [{SchemaName}].[{RolesOld.TableName}] 
            SELECT '{newRoleId}',
                [{RolesOld.Columns.Name}],
                [{RolesOld.Columns.Description}],
                '{role["TenantId"]}',
                GETUTCDATE(),
                '{Guid.Empty}',
                GETUTCDATE(),
                '{Guid.Empty}',
                [{RolesOld.Columns.IsDeleted}],
                [{RolesOld.Columns.Deleted}],
                [{RolesOld.Columns.DeletedBy}],
                [{RolesOld.Columns.IsStatic}],
                [{RolesOld.Columns.ResourceType}]
            FROM [{SchemaName}].[{RolesOld.TableName}] 
            WHERE [{RolesOld.Columns.Id}] = '{role["RoleId"]}'";

        using (var command = connection.CreateCommand())
        {
            command.Transaction = transaction;
            command.CommandText = sqlQuery;
            command.CommandType = CommandType.Text;
            command.ExecuteNonQuery();
        }


        return newRoleId;
    }

    private static Guid GetFastGuidForRoleTable(IDbConnection connection, IDbTransaction transaction)
    {
        // Asks the database function FastGuidSeq for a Guid built from NEWID() and the next value
        // of the Roles sequence; each call advances the sequence.
        var sqlQuery = @$"SELECT [rbac].FastGuidSeq(NEWID(), NEXT VALUE FOR [rbac].[{RolesOld.TableName}_Seq])";
        using var command = connection.CreateCommand();
        command.Transaction = transaction;
        command.CommandText = sqlQuery;
        command.CommandType = CommandType.Text;

        // The scalar result is cast straight to Guid, and the null-forgiving operator assumes the
        // function returns a value.
        return (Guid)command.ExecuteScalar()!;
    }

    private static void InsertNewRolePermissions(DataRow role, IDbConnection connection, IDbTransaction transaction, Guid newRoleId)
    {
        // Copies every permission row of the source role, giving each copy the clone's id and the
        // assignment's tenant; a source role with no permissions inserts nothing.
        var sqlQuery = $@"
             INSERT INTO [{SchemaName}].[{RolePermissionsOld.TableName}] 
            (
                [{RolePermissionsOld.Columns.Permission}],
                [{RolePermissionsOld.Columns.RoleId}],
                [{RolePermissionsOld.Columns.TenantId}],
                [{RolePermissionsOld.Columns.Created}],
                [{RolePermissionsOld.Columns.CreatedBy}],
                [{RolePermissionsOld.Columns.Updated}],
                [{RolePermissionsOld.Columns.UpdatedBy}]
            )
            SELECT [{RolePermissionsOld.Columns.Permission}],
                '{newRoleId}',
                '{role["TenantId"]}',
                GETUTCDATE(),
                '{Guid.Empty}',
                GETUTCDATE(),
                '{Guid.Empty}'
            FROM [{SchemaName}].[{RolePermissionsOld.TableName}] 
            WHERE
                [{RolePermissionsOld.Columns.RoleId}] = '{role["RoleId"]}'";

        using (var command = connection.CreateCommand())
        {
            command.Transaction = transaction;
            command.CommandText = sqlQuery;
            command.CommandType = CommandType.Text;
            command.ExecuteNonQuery();
        }
    }

    private static void UpdateResourceUserRolesTable(DataRow role, IDbConnection connection, IDbTransaction transaction, Guid newRoleId)
    {
        // Filters on both RoleId and TenantId, so only assignments in the tenant being processed
        // move to the clone. Assignments of the same role in other tenants wait for their own row.
        // Created and Updated are both reset to the current UTC time, with Guid.Empty as the
        // actor.
        var sqlQuery = $@"UPDATE {SchemaName}.{ResourceUserRolesOld.TableName}
                        SET {ResourceUserRolesOld.Columns.RoleId} = '{newRoleId}',
                            {ResourceUserRolesOld.Columns.Updated} = GETUTCDATE(),
                            {ResourceUserRolesOld.Columns.UpdatedBy} = '{Guid.Empty}',
                            {ResourceUserRolesOld.Columns.Created} = GETUTCDATE(),
                            {ResourceUserRolesOld.Columns.CreatedBy} = '{Guid.Empty}'
                        WHERE 
                            {ResourceUserRolesOld.Columns.RoleId} = '{role["RoleId"]}'
                            AND [{ResourceUserRolesOld.Columns.TenantId}] = '{role["TenantId"]}'";

        using (var command = connection.CreateCommand())
        {
            command.Transaction = transaction;
            command.CommandText = sqlQuery;
            command.CommandType = CommandType.Text;
            command.ExecuteNonQuery();
        }
    }
}
