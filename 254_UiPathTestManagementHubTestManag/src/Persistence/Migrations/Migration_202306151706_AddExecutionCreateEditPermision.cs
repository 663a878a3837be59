/*
 * Grants TestExecution.Create_Edit to every role that holds a non-deleted TestExecution.Edit
 * permission, by reading those role ids and inserting one rbac.RolePermissions row per role. Up
 * runs inside Execute.WithConnection, so the read and all inserts share the migration's connection
 * and transaction. Each role id becomes its own INSERT statement, and the statements are grouped
 * with a batch size of 100 and sent one group per command. Down deletes every RolePermissions row
 * whose Permission is Create_Edit, whatever its role.
 */
using FluentMigrator;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using UiPath.TestManagementHub.Common.Extensions;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202306151706)]
    [ExcludeFromCodeCoverage]
    public class Migration_202306151706_AddExecutionCreateEditPermision : Migration
    {
        private const string _testExecutionEdit = "TestExecution.Edit";
        private const string _testExecutionCreateEdit = "TestExecution.Create_Edit";

        public override void Up()
        {
            Execute.WithConnection(InsertCreateEditPermissionForAllRolesWithEditExecution);
        }

        public override void Down()
        {
            // delete entries which contain the permission TestExecution.Create_Edit
            Delete.FromTable("RolePermissions").InSchema("rbac").Row(new { Permission = _testExecutionCreateEdit });
        }

        private static void InsertCreateEditPermissionForAllRolesWithEditExecution(IDbConnection connection, IDbTransaction transaction)
        {
            DataRowCollection executionEditRoleIds = FindRoleIdwithTetExecutionEdit(connection, transaction);
            // No matching roles means nothing to insert, so the method returns without running any
            // command.
            if (executionEditRoleIds == null || executionEditRoleIds.Count == 0)
            {
                return;
            }

            var queries = GenerateQueries(executionEditRoleIds);

            var batchSize = 100;
            var queryBuilder = new StringBuilder();
            foreach (var batch in queries.Batch(batchSize))
            {
                // The statements of one batch are joined into a single command text, so each round
                // trip carries a whole batch of inserts.
                batch.ForEach(query => queryBuilder.AppendLine(query));
                ExecuteSql(connection, transaction, queryBuilder.ToString());
                // The builder is cleared after each execution so the next command does not resend
                // the previous batch's inserts.
                queryBuilder.Clear();
            }
        }

        private static List<string> GenerateQueries(DataRowCollection executionEditRoleIds)
        {
            var queries = new List<string>();
            var queryBuilder = new StringBuilder();

            foreach (DataRow row in executionEditRoleIds)
            {
                InsertCreateEditRoleQuery(row, queryBuilder);

                queries.Add(queryBuilder.ToString());
                // The shared builder is reset for each row so that each list entry holds exactly
                // one INSERT.
                queryBuilder.Clear();
            }

            return queries;
        }

        private static void InsertCreateEditRoleQuery(DataRow dataRow, StringBuilder queryBuilder)
        {
            // Single quotes are doubled because the id is spliced into a SQL string literal; for
            // example, a'b becomes a''b.
            var roleId = dataRow["RoleId"].ToString().Replace("'", "''");

            queryBuilder.AppendLine($@"
            INSERT INTO [rbac].[RolePermissions] 
            (
                [Permission],
                [RoleId],
                [TenantId],
                [Created],
                [CreatedBy],
                [Updated],
                [UpdatedBy],
                [IsDeleted],
                [Deleted],
                [DeletedBy]
            )
            VALUES 
            (
                '{_testExecutionCreateEdit}',
                '{roleId}',
                 null,
                 GETUTCDATE(),
                '00000000-0000-0000-0000-000000000000',
                GETUTCDATE(),
                '00000000-0000-0000-0000-000000000000',
                '0',
                null,
                null
            );");
        }

        private static DataRowCollection FindRoleIdwithTetExecutionEdit(IDbConnection connection, IDbTransaction transaction)
        {
            var query = @"SELECT DISTINCT 
                RoleId
            FROM 
                rbac.RolePermissions R WITH(NOLOCK)
            WHERE
                Permission = 'TestExecution.Edit'
                AND IsDeleted = 0";

            DataTable result = new();
            using (IDbCommand command = connection.CreateCommand())
            {
                // Assigned so the read runs in the same transaction as the inserts that follow.
                command.Transaction = transaction;
                command.CommandText = query;
                command.CommandType = CommandType.Text;
                // The reader is fully loaded into the DataTable before the command is disposed, so
                // the returned Rows stay usable afterwards.
                result.Load(command.ExecuteReader());
            }

            return result.Rows;
        }

        private static void ExecuteSql(IDbConnection connection, IDbTransaction transaction, string query)
        {
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = query;
                command.CommandType = CommandType.Text;
                command.Transaction = transaction;
                command.ExecuteNonQuery();
            }
        }
    }
}
