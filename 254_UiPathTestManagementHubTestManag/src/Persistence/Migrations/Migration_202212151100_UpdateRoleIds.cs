/*
 * Gives each global role (TenantId null) in rbac.Roles a fixed Id chosen by its name, and moves
 * every reference in rbac.RolePermissions and rbac.ResourceUserRoles to the new Id. UpdateRoleIds
 * reads the current Id and Name pairs. It then builds one batch of parameterised UPDATE
 * statements, placed between statements that disable and then re-enable two foreign keys, and
 * passes the batch to ExecuteSql. Both steps use the connection and transaction that
 * FluentMigrator supplies through Execute.WithConnection. Down makes no change.
 */
using FluentMigrator;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [ExcludeFromCodeCoverage]
    [Migration(202212151100)]
    public class Migration_202212151100_UpdateRoleIds : Migration
    {
        public override void Up()
        {
            Execute.WithConnection(UpdateRoleIds);
        }

        public override void Down()
        {
        }

        /// <summary>
        /// Reads all global roles and builds the whole batch in memory, so nothing is written until
        /// ExecuteSql runs once at the end.
        /// </summary>
        private void UpdateRoleIds(IDbConnection connection, IDbTransaction transaction)
        {
            StringBuilder sqlCommand = new StringBuilder();
            string sql = @"SELECT 
                            Id,
                            Name
                           FROM rbac.Roles WITH(NOLOCK)
                           WHERE TenantId IS NULL;";

            var dataTable = new DataTable();
            using (var command = connection.CreateCommand())
            {
                command.Transaction = transaction;
                command.CommandText = sql;
                command.CommandType = CommandType.Text;

                // The reader's rows are copied into the DataTable, so the command is disposed
                // before the batch is built.
                dataTable.Load(command.ExecuteReader(), LoadOption.OverwriteChanges);
            }

            var roleIdByName = new Dictionary<string, string>();
            foreach (DataRow row in dataTable.Rows)
            {
                // Keyed by name; if two global roles share a name, the later row's Id wins and the
                // earlier role is left unchanged.
                roleIdByName[row["Name"].ToString()] = row["Id"].ToString();
            }

            // Every role name read from rbac.Roles must have an entry here; otherwise
            // newRoleIds[item.Key] throws KeyNotFoundException before any SQL is sent.
            var newRoleIds = new Dictionary<string, string>();
            newRoleIds["Test Manager"] = "B0C5F5B2-0200-0000-7A16-0B44C149D0C9";
            newRoleIds["Project Owner"] = "4DF0EEE7-0100-0000-AE41-0B44C149D0C8";
            newRoleIds["Manual Tester"] = "E8FFE092-0300-0000-6324-0B44C149D0E0";
            newRoleIds["Read Only"] = "4B97E4E1-0600-0000-76AB-0B44C149D0E0";
            newRoleIds["Test Designer"] = "35D3590F-0400-0000-76AB-0B44C149D0E0";
            newRoleIds["Test Executor"] = "0C40A25D-0500-0000-76AB-0B44C149D0E0";

            var parameters = new Dictionary<string, string>();
            int index = 0;

            // Checking is suspended because, once Roles is updated, the child rows point at an Id
            // that no longer exists until their own updates run.
            sqlCommand.AppendLine("ALTER TABLE [rbac].[RolePermissions] NOCHECK CONSTRAINT FK_RolePermissions_Roles_Id;");
            sqlCommand.AppendLine("ALTER TABLE [rbac].[ResourceUserRoles] NOCHECK CONSTRAINT FK_ResourceUserRoles_Roles_Id;");
            foreach (var item in roleIdByName)
            {
                // The counter gives each role its own parameter pair: the first role uses @newId0
                // and @oldId0, the second @newId1 and @oldId1.
                string newIdParameter = $"@newId{index}";
                string oldIdParameter = $"@oldId{index}";
                parameters[newIdParameter] = newRoleIds[item.Key];
                parameters[oldIdParameter] = item.Value;
                index++;

                string queryText = $@"UPDATE [rbac].[Roles] 
                       SET [Id] = {newIdParameter} WHERE [Id] = {oldIdParameter};

                       UPDATE [rbac].[RolePermissions]
                       SET [RoleId] = {newIdParameter} WHERE [RoleId] = {oldIdParameter};

                       UPDATE [rbac].[ResourceUserRoles]
                       SET [RoleId] = {newIdParameter} WHERE [RoleId] = {oldIdParameter};";
                sqlCommand.AppendLine(queryText);
            }
            // The keys are re-enabled only after every role and all its references have been
            // moved.
            sqlCommand.AppendLine("ALTER TABLE [rbac].[RolePermissions] CHECK CONSTRAINT FK_RolePermissions_Roles_Id;");
            sqlCommand.AppendLine("ALTER TABLE [rbac].[ResourceUserRoles] CHECK CONSTRAINT FK_ResourceUserRoles_Roles_Id;");

            ExecuteSql(connection, transaction, sqlCommand.ToString(), parameters);
        }

        /// <summary>
        /// Binds each dictionary entry as a named parameter with a string value, then runs the
        /// query without reading results.
        /// </summary>
        private void ExecuteSql(IDbConnection connection, IDbTransaction transaction, string query, IDictionary<string, string> parameters)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = query;
                command.CommandType = CommandType.Text;
                // The command is enlisted in the migration's transaction; SqlClient rejects a
                // command on a connection with a pending transaction unless that transaction is
                // set.
                command.Transaction = transaction;
                foreach (var parameter in parameters)
                {
                    var dbParameter = command.CreateParameter();
                    dbParameter.ParameterName = parameter.Key;
                    dbParameter.Value = parameter.Value;
                    command.Parameters.Add(dbParameter);
                }
                command.ExecuteNonQuery();
            }
        }
    }
}
