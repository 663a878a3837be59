/*
 * Moves test step logs out of a JSON column on tmcore.TestCaseLogs and into rows of a new
 * tmcore.TestStepLogs table. Up creates the table, its Id helper, a foreign key to TestCaseLogs
 * and an index on TestCaseLogId, then runs ProcessAllTestStepLogs on the migration's connection
 * and transaction. That method loads every TestCaseLogs row whose JSON is not empty.
 * GenerateQueries then turns each step in each array into an INSERT script through
 * ProcessTestStepLog. The scripts run in groups made by Batch with a size of 100, and a step with
 * an attachment id also has its attachment row pointed at the new step log.
 */
using UiPath.TestManagementHub.Common.Enums;
using FluentMigrator;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Migration(202206140910), Tags("V1"), ExcludeFromCodeCoverage]
    [Tags(MigrationTags.Development, MigrationTags.Staging, MigrationTags.Production)]
    public class Migration_202206140910_SeparateTestStepLogs : Migration
    {
        #region Properties

        private const string Table_Name = "TestStepLogs";
        private const string Schema_Name = "tmcore";
        private const string TestCaseLogId_Index_Name = "IX_TestStepLogs_TestCaseLogId";

        #endregion

        #region Migration Methods

        public override void Up()
        {
            // The generated INSERTs never supply Id, so its value comes from the database and is
            // read back through OUTPUT Inserted.Id. The Comment default of an empty string applies
            // only when the column is left out; migrated blank comments are written as NULL.
            Create.Table(Table_Name).InSchema(Schema_Name)
                .WithColumn(ColumnNames.Id).AsGuid().PrimaryKey()
                .WithColumn(ColumnNames.TestCaseLogId).AsGuid().NotNullable()
                .WithColumn(ColumnNames.TestStepId).AsGuid().Nullable()
                .WithColumn(ColumnNames.Result).AsInt32().NotNullable().WithDefaultValue(0)
                .WithColumn(ColumnNames.Comment).AsString(int.MaxValue).Nullable().WithDefaultValue(string.Empty)
                .WithColumn(ColumnNames.HasError).AsBoolean().NotNullable().WithDefaultValue(false)
                .WithColumn(ColumnNames.HasAttachment).AsBoolean().NotNullable().WithDefaultValue(false)
                .WithColumn(ColumnNames.OrderNo).AsInt32().Nullable()
                .WithColumn(ColumnNames.ActionType).AsString(255).Nullable()
                .WithColumn(ColumnNames.Description).AsString(int.MaxValue).Nullable()
                .WithColumn(ColumnNames.ExpectedResult).AsString(255).Nullable()
                .WithColumn(ColumnNames.ClipboardData).AsString(255).Nullable()
                .WithColumn(ColumnNames.TenantId).AsGuid().NotNullable();

            this.AddFastGuidForColumn(Schema_Name, Table_Name, ColumnNames.Id);
            // Links TestCaseLogId to TestCaseLogs.Id. The copied rows satisfy this key because
            // their TestCaseLogId values are read from that same table.
            this.CreateFk(Schema_Name, string.Empty, Table_Name, ColumnNames.TestCaseLogId, "TestCaseLogs", "Id", true);

            Create.Index(TestCaseLogId_Index_Name).OnTable(Table_Name).InSchema(Schema_Name)
                .OnColumn(ColumnNames.TestCaseLogId);

            // Execute.WithConnection runs the copy as a step of the migration, after the table,
            // key and index statements above, and hands it the migration's connection and
            // transaction.
            Execute.WithConnection(ProcessAllTestStepLogs);
        }

        private void ProcessAllTestStepLogs(IDbConnection connection, IDbTransaction transaction)
        {
            // Skips rows whose JSON is NULL, an empty array '[]' or an empty string. NOLOCK reads
            // TestCaseLogs without taking shared locks.
            var readAllTestCaseLogsWithTestStepLogsQuery = $@"SELECT 
                            TestStepLogs,
                            TenantId,
                            Id
                           FROM tmcore.TestCaseLogs WITH(NOLOCK)
                           WHERE 
                            TestStepLogs IS NOT NULL AND 
                            TestStepLogs NOT IN ('[]', '');";
            var queryBuilder = new StringBuilder();
            var testCaseLogsTab = new DataTable();
            var batchSize = 100;

            using (var command = connection.CreateCommand())
            {
                command.Transaction = transaction;
                command.CommandText = readAllTestCaseLogsWithTestStepLogsQuery;
                command.CommandType = CommandType.Text;
                // The reader is fully loaded into the DataTable before any INSERT runs, which
                // leaves the same connection free for the write commands that follow.
                testCaseLogsTab.Load(command.ExecuteReader(), LoadOption.OverwriteChanges);
            }
            if (testCaseLogsTab != null && testCaseLogsTab.Rows.Count > 0)
            {
                var queries = GenerateQueries(testCaseLogsTab);

                // Each group of scripts is joined line by line and sent as one command. Clearing
                // the builder afterwards keeps one group's SQL from being sent again with the
                // next.
                foreach (var queryBatch in queries.Batch(batchSize))
                {
                    queryBatch.ForEach(query => queryBuilder.AppendLine(query));
                    ExecuteSql(connection, transaction, queryBuilder.ToString());
                    queryBuilder.Clear();
                }
            }
        }


        /// <summary>
        /// Builds one SQL script per step log, in row order and then array order. testStepIndex
        /// keeps counting across rows instead of restarting, so every script declares uniquely
        /// numbered variables. This matters because T-SQL rejects a name declared twice in one
        /// batch, and several scripts share a batch. Example: rows holding 2 and 3 steps produce
        /// scripts numbered 0-1 and 2-4.
        /// </summary>
        private List<string> GenerateQueries(DataTable testCaseLogsTable)
        {
            var queries = new List<string>();
            int testStepIndex = 0;
            var queryBuilder = new StringBuilder();

            foreach (DataRow row in testCaseLogsTable.Rows)
            {
                // Table_Name holds the same text as the TestStepLogs column selected above, so
                // this reads the row's JSON array.
                var testCaseLogAsJson = row[Table_Name].ToString();
                var tenantId = Guid.Parse(row["TenantId"].ToString());
                var testCaseLogId = Guid.Parse(row["Id"].ToString());
                // A JSON null deserializes to null and is skipped by the check below, the same as
                // an empty array.
                var testStepLogs = JsonConvert.DeserializeObject<IList<TestStepLogMigrationDto>>(testCaseLogAsJson);

                if (testStepLogs?.Any() == true)
                {
                    foreach (var testStepLog in testStepLogs)
                    {
                        ProcessTestStepLog(testStepLog, testStepIndex, queryBuilder, testCaseLogId, tenantId);
                        testStepIndex++;
                        queries.Add(queryBuilder.ToString());
                        queryBuilder.Clear();
                    }
                }
            }

            return queries;
        }

        /// <summary>
        /// Appends one script that declares a scalar and a one-column table variable, both suffixed
        /// with testStepIndex. It then inserts the step log and captures the generated Id through
        /// OUTPUT. Text and nullable values pass through the GetColumnValue overloads, so blank
        /// text and missing values become NULL literals.
        /// </summary>
        private void ProcessTestStepLog(TestStepLogMigrationDto testStepLog, int testStepIndex, StringBuilder queryBuilder, Guid testCaseLogId, Guid tenantId)
        {
            var testStepId = GetColumnValue(testStepLog.TestStepId);
            var orderNo = GetColumnValue(testStepLog.OrderNo);
            var actionType = GetColumnValue(testStepLog.ActionType);
            var comment = GetColumnValue(testStepLog.Comment);
            var description = GetColumnValue(testStepLog.Description);
            var expectedResult = GetColumnValue(testStepLog.ExpectedResult);
            var clipboardData = GetColumnValue(testStepLog.ClipboardData);
            // HasAttachment is derived from whether an attachment id is present, not read from the
            // JSON.
            var hasAttachment = testStepLog.AttachmentId.HasValue;
            queryBuilder.AppendLine($"DECLARE @TestStepLogId_{testStepIndex} uniqueidentifier;");
            queryBuilder.AppendLine($"DECLARE @InsertedTestStepLogTable_{testStepIndex} table(Id uniqueidentifier);");
            queryBuilder.AppendLine($@"
                            INSERT INTO [{Schema_Name}].[{Table_Name}] 
                            (
                                [{ColumnNames.TestCaseLogId}],
                                [{ColumnNames.TestStepId}],
                                [{ColumnNames.Result}],
                                [{ColumnNames.Comment}],
                                [{ColumnNames.HasError}],
                                [{ColumnNames.HasAttachment}],
                                [{ColumnNames.OrderNo}],
                                [{ColumnNames.ActionType}],
                                [{ColumnNames.Description}],
                                [{ColumnNames.ExpectedResult}],
                                [{ColumnNames.ClipboardData}],
                                [{ColumnNames.TenantId}]
                            )
                            OUTPUT Inserted.Id INTO @InsertedTestStepLogTable_{testStepIndex}
                            VALUES 
                            (
                                '{testCaseLogId}',
                                {testStepId},
                                {(int)testStepLog.Result},
                                {comment},
                                {GetColumnValue(testStepLog.HasError)},
                                {GetColumnValue(hasAttachment)},
                                {orderNo},
                                {actionType},
                                {description},
                                {expectedResult}, 
                                {clipboardData},
                                '{tenantId}');");

            // Only when an attachment exists is the new Id copied from the table variable into the
            // scalar. That Id is then written to the attachment together with the TestStepLog
            // object type.
            if (hasAttachment)
            {
                queryBuilder.AppendLine($"SELECT @TestStepLogId_{testStepIndex} = Id FROM @InsertedTestStepLogTable_{testStepIndex};");
                queryBuilder.AppendLine($@"
                                UPDATE [tmatt].[Attachments] 
                                SET 
                                    [{ColumnNames.ObjectId}] = @TestStepLogId_{testStepIndex},
                                    [{ColumnNames.ObjectType}] = {(int)ObjectType.TestStepLog}
                                WHERE 
                                    [{ColumnNames.Id}] = '{testStepLog.AttachmentId.Value}';");
            }
        }


        /// <summary>
        /// Blank or whitespace text becomes NULL. Any other text is quoted with each single quote
        /// doubled, so it's becomes 'it''s'.
        /// </summary>
        private string GetColumnValue(string value) => string.IsNullOrWhiteSpace(value) ? "NULL" : $"'{value.Replace("'", "''")}'";

        private string GetColumnValue(Guid? value) => value.HasValue ? $"'{value}'" : "NULL";

        /// <summary>
        /// 3 becomes the unquoted literal 3, and null becomes NULL.
        /// </summary>
        private string GetColumnValue(int? value) => value.HasValue ? $"{value}" : "NULL";

        /// <summary>
        /// true gives 1 and false gives 0, written straight into the VALUES list.
        /// </summary>
        private int GetColumnValue(bool value) => value ? 1 : 0;

        /// <summary>
        /// Every batch runs on the transaction passed in, so the data batches and the schema
        /// changes share one transaction.
        /// </summary>
        private void ExecuteSql(IDbConnection connection, IDbTransaction transaction, string query)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = query;
                command.CommandType = CommandType.Text;
                command.Transaction = transaction;
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Undoes Up in reverse order, removing the Id helper before the table is dropped. The step
        /// rows go with the table, while the JSON column on TestCaseLogs, which Up never changed,
        /// still holds its values.
        /// </summary>
        public override void Down()
        {
            this.RemoveFastGuidForColumn(Schema_Name, Table_Name, ColumnNames.Id);
            Delete.Table(Table_Name).InSchema(Schema_Name);
        }

        #endregion
    }
}
