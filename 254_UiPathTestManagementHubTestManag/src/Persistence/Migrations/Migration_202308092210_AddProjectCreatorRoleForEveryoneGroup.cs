/*
 * Assigns the Project Creator role to a fixed Everyone group at platform scope in every tenant
 * that is not deleted and has an AccountId. Both directions first load the tenant ids into a
 * DataTable, so the reader is closed before further commands run on the same connection and
 * transaction. Up groups tenants into batches and sends one multi-row INSERT per batch. Down
 * issues one DELETE per tenant that matches the tenant, role, group and group user type.
 */
using UiPath.Platform.Rbac.Enums;
using UiPath.TestManagementHub.TestManagement.Domain;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using FluentMigrator;
using UiPath.TestManagementHub.Common.Enums;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations;

[ExcludeFromCodeCoverage]
[Migration(202308092210)]
[Tags(MigrationTags.V1, "Development", "Staging", "Production")]
public class Migration_202308092210_AddProjectCreatorRoleForEveryoneGroup : Migration
{
    private const string SchemaName = "rbac";
    private const string EveryoneGroupId = "CE684F6F-5AF3-4E43-8516-1ADAD6E98FC9";
    private const string ProjectCreatorRoleId = "E23138DE-B067-4826-BF3E-D7B3F5D9CDB2";
    
    /// <summary>
    /// Sets the number of rows per INSERT; 250 tenants give three statements of 100, 100 and 50
    /// rows.
    /// </summary>
    private const int InsertBatchSize = 100;
    
    public override void Up()
    {
        Execute.WithConnection(AddProjectCreatorRoleForEveryoneGroupForAllTenants);
    }

    public override void Down()
    {
        Execute.WithConnection(RemoveProjectCreatorRoleForEveryoneGroupForAllTenants);
    }
    
    private void AddProjectCreatorRoleForEveryoneGroupForAllTenants(IDbConnection connection, IDbTransaction transaction)
    {
        var tenants = GetTenants(connection, transaction);

        // The index steps by the batch size, and Skip and Take cut out the matching slice. An
        // empty tenant table skips the loop, so no INSERT without values is ever sent.
        for (var i = 0; i < tenants.Rows.Count; i += InsertBatchSize)
        {
            var tenantBatch = tenants
                              .AsEnumerable()
                              .Skip(i)
                              .Take(InsertBatchSize);
            
            InsertResourceUserRoleRecords(tenantBatch, connection, transaction);
        }
    }
    
    private static void InsertResourceUserRoleRecords(IEnumerable<DataRow> tenantBatch, IDbConnection connection, IDbTransaction transaction)
    {
        var sqlQueryBuilder = new StringBuilder();
        sqlQueryBuilder.AppendLine($@"
                INSERT INTO [{SchemaName}].[{ResourceUserRolesOld.TableName}] 
                    (ResourceType,
                     ResourceId,
                     UserOrGroupId,
                     RoleId,
                     Created,
                     Updated,
                     TenantId,
                     UserType,
                     IsDeleted)
                VALUES");

        // A comma goes before every value tuple except the first, so the statement ends without a
        // trailing comma.
        var isFirstRecord = true;
        foreach (var tenant in tenantBatch)
        {
            if (!isFirstRecord)
            {
                sqlQueryBuilder.Append(',');
            }

            // ResourceId and TenantId both get the tenant id, which keys the platform-scoped
            // assignment to that tenant. UserType carries the group value of IdentityObjectType,
            // and IsDeleted starts at 0.
            sqlQueryBuilder.AppendLine($@"
                    ('{RoleResourceType.Platform}',
                     '{tenant[nameof(TenantEntity.Id)]}',
                     '{EveryoneGroupId}',
                     '{ProjectCreatorRoleId}',
                      GETUTCDATE(),
                      GETUTCDATE(),
                     '{tenant[nameof(TenantEntity.Id)]}',
                     {(int)IdentityObjectType.Group},
                     0)");
            
            isFirstRecord = false;
        }
            
        using var command = connection.CreateCommand();
        command.Transaction = transaction;
        command.CommandText = sqlQueryBuilder.ToString();
        command.CommandType = CommandType.Text;
        command.ExecuteNonQuery();
    }
    
    private void RemoveProjectCreatorRoleForEveryoneGroupForAllTenants(IDbConnection connection, IDbTransaction transaction)
    {
        var tenants = GetTenants(connection, transaction);

        foreach (DataRow tenant in tenants.Rows)
        {
            RemoveResourceUserRoleRecord(tenant, connection, transaction);
        }
    }
    
    private static void RemoveResourceUserRoleRecord(DataRow tenant, IDbConnection connection, IDbTransaction transaction)
    {
        // All four conditions must match, so other assignments of this role or this group in the
        // tenant are kept.
        var sqlQuery = $@"DELETE FROM {SchemaName}.{ResourceUserRolesOld.TableName}
                                  WHERE
                                    [{ResourceUserRolesOld.Columns.TenantId}] = '{tenant[nameof(TenantEntity.Id)]}' AND
                                    [{ResourceUserRolesOld.Columns.RoleId}] = '{ProjectCreatorRoleId}' AND
                                    [{ResourceUserRolesOld.Columns.UserOrGroupId}] = '{EveryoneGroupId}' AND
                                    [{ResourceUserRolesOld.Columns.UserType}] = {(int)IdentityObjectType.Group}";

        using var command = connection.CreateCommand();
        command.Transaction = transaction;
        command.CommandText = sqlQuery;
        command.CommandType = CommandType.Text;
        command.ExecuteNonQuery();
    }

    private static DataTable GetTenants(IDbConnection connection, IDbTransaction transaction)
    {
        // Up and Down use the same filter, so Down targets the tenants Up would have seen, unless
        // tenant rows changed in between.
        var sqlQuery = @"SELECT Id
                FROM
                    tmcore.Tenants WITH (NOLOCK)
                WHERE
                    IsDeleted = 0 AND
                    AccountId IS NOT NULL";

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
}
