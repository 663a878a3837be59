/*
 * Adds a non-null OriginalResult column to tmcore.TestCaseLogs and seeds it from Result for
 * existing rows. The column is first created nullable so it can be added to a populated table. It
 * is then filled in batches and finally altered to NOT NULL with Result.None as its default.
 * Altering it any earlier would fail on rows that are still NULL.
 */
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations;

[ExcludeFromCodeCoverage]
[Migration(202308072052)]
[Tags(MigrationTags.V1, "Development", "Staging", "Production")]
public class Migration_202308072052_AddOriginalResultColumnInTestCaseLogsTable : Migration
{
    private const string SchemaName = "tmcore";
    private const string TableName = "TestCaseLogs";

    public override void Up()
    {
        Create.Column(nameof(TestCaseLogDto.OriginalResult))
              .OnTable(TableName)
              .InSchema(SchemaName)
              .AsInt16()
              .Nullable();

        Execute.WithConnection(InsertExistingTestCaseLogResultInOriginalResult);

        Alter.Column(nameof(TestCaseLogDto.OriginalResult))
             .OnTable(TableName)
             .InSchema(SchemaName)
             .AsInt16()
             .NotNullable()
             .WithDefaultValue((short)Result.None);
    }

    public override void Down()
    {
        Delete.Column(nameof(TestCaseLogDto.OriginalResult))
              .FromTable(TableName)
              .InSchema(SchemaName);
    }

    private void InsertExistingTestCaseLogResultInOriginalResult(IDbConnection connection, IDbTransaction transaction)
    {
        // Each UPDATE touches at most 1000 rows, and the loop stops when a batch comes back short.
        int batchSize = 1000;
        // Only rows still NULL are picked, so each pass makes progress and the row count
        // eventually drops below batchSize.
        var sqlQuery = $@"
                    UPDATE TOP ({batchSize})
                        [{SchemaName}].[{TableName}]
                    SET
                        {nameof(TestCaseLogDto.OriginalResult)} = {nameof(TestCaseLogDto.Result)}
                    WHERE 
                        {nameof(TestCaseLogDto.OriginalResult)} IS NULL;
                    ";

        ExecuteInBatch(connection, transaction, sqlQuery, batchSize);
    }

    private static void ExecuteInBatch(IDbConnection connection, IDbTransaction transaction, string sqlQuery, int batchSize)
    {
        // Starting at batchSize forces at least one run. For example, 2500 NULL rows update 1000,
        // 1000 and then 500, and the loop ends. Exactly 2000 rows update 1000, 1000 and then 0,
        // which adds one empty run.
        var rowsAffected = batchSize;
        while (rowsAffected == batchSize)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = sqlQuery;
                command.Transaction = transaction;
                rowsAffected = command.ExecuteNonQuery();
            }
        }
    }
}
