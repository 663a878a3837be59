/*
 * Extension helpers for FluentMigrator migrations on SQL Server. The sensitivity-classification
 * pair runs its statement at once, on the connection and transaction carried in
 * MigrationSecurityDto. Schema, table and column are bracket-escaped, and quotes are doubled in
 * the label and information type. The other helpers add expressions through the migration: foreign
 * keys with optional orphan cleanup, a delete rule and an index; three soft-delete columns; and
 * INT sequences with FastGuidSeq column defaults, which RemoveFastGuidForColumn undoes.
 */
using System;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;

namespace UiPath.TestManagementHub.Common.Database
{
    /// <summary>
    /// Carries what the classification helpers need; label, information type and rank default to
    /// empty strings.
    /// </summary>
    public class MigrationSecurityDto
    {
        public MigrationSecurityDto(IDbConnection connection, IDbTransaction transaction, string schema, string table, string column, string label = "", string informationType = "", string rank = "")
        {
            Connection = connection;
            Transaction = transaction;
            Schema = schema;
            Table = table;
            Column = column;
            Label = label;
            InformationType = informationType;
            Rank = rank;
        }

        public IDbConnection Connection { get; set; }

        public IDbTransaction Transaction { get; set; }

        public string Schema { get; set; }

        public string Table { get; set; }

        public string Column { get; set; }

        public string Label { get; set; }

        public string InformationType { get; set; }

        public string Rank { get; set; }
    }

    [ExcludeFromCodeCoverage]
    public static class MigrationHelper
    {
        public const string TableConnections = "Connections";
        public const string FastGuid = "dbo.FastGuid(NEWID())";

        public static void ExecuteAddSensitivityClassificationSql(
            this MigrationBase migration,
            MigrationSecurityDto securityDto)
        {
            // Runs immediately on the given connection and transaction instead of being added as a
            // migration expression.
            using var command = securityDto.Connection.CreateCommand();
            // Example: schema dbo, table T]x, column C and label it's produce [dbo].[T]]x].[C]
            // with LABEL = 'it''s'.
            command.CommandText = $"ADD SENSITIVITY CLASSIFICATION TO [{EscapeIdentifier(securityDto.Schema)}].[{EscapeIdentifier(securityDto.Table)}].[{EscapeIdentifier(securityDto.Column)}] WITH (LABEL = '{EscapeLiteral(securityDto.Label)}', INFORMATION_TYPE = '{EscapeLiteral(securityDto.InformationType)}', RANK = {securityDto.Rank})";
            command.Transaction = securityDto.Transaction;
            command.ExecuteScalar();
        }

        public static void ExecuteRemoveSensitivityClassificationSql(
            this MigrationBase migration,
            MigrationSecurityDto securityDto)
        {
            using var command = securityDto.Connection.CreateCommand();
            command.CommandText = $"DROP SENSITIVITY CLASSIFICATION FROM [{EscapeIdentifier(securityDto.Schema)}].[{EscapeIdentifier(securityDto.Table)}].[{EscapeIdentifier(securityDto.Column)}]";
            command.Transaction = securityDto.Transaction;
            command.ExecuteScalar();
        }

        /// <summary>
        /// Doubles closing brackets so a name cannot end its bracketed identifier early; null stays
        /// null.
        /// </summary>
        private static string EscapeIdentifier(string name) => name?.Replace("]", "]]");

        /// <summary>
        /// Doubles single quotes for use inside a quoted literal; null stays null.
        /// </summary>
        private static string EscapeLiteral(string value) => value?.Replace("'", "''");

        public static void CreateConnectionFk(this MigrationBase migration, string schema, string fkName, string fromTable)
        {
            // Links fromTable.ConnectionId to Connections.Id with cascade delete, after first
            // deleting the rows that have no matching connection.
            migration.CreateFk(schema, fkName, fromTable, "ConnectionId", TableConnections, "Id", true, true);
        }

        public static void CreateFk(this MigrationBase migration, string schema, string fkName, string fromTable, string fromColumn, string toTable, string toColumn, bool? cascadeDelete = null, bool cleanupReferencingRows = false, bool createIndex = false)
        {
            // Only Migration exposes Execute, so for any other MigrationBase the cleanup is
            // skipped. Rows whose fromColumn matches no toColumn are deleted so the key can be
            // created over existing data. Rows with a null fromColumn are deleted as well, because
            // the join never matches null.
            if(cleanupReferencingRows && migration is Migration migrationTruncateBeforeForeign)
            {
                migrationTruncateBeforeForeign.Execute
                .Sql($@"
                BEGIN
                    DELETE ft
	                FROM [{schema}].[{fromTable}] ft
	                LEFT JOIN [{schema}].[{toTable}] c
	                ON ft.{fromColumn} = c.{toColumn}
	                WHERE c.{toColumn} IS NULL
                END");
            }

            // With no name given, FluentMigrator generates one.
            var fkSyntax = string.IsNullOrEmpty(fkName)
                ? migration.Create.ForeignKey()
                : migration.Create.ForeignKey(fkName);
            var cascadeDeleteSyntax = fkSyntax
                .FromTable(fromTable).InSchema(schema).ForeignColumn(fromColumn)
                .ToTable(toTable).InSchema(schema).PrimaryColumn(toColumn);
            // Null leaves the delete rule unset; true maps to Cascade and false to None.
            if (cascadeDelete.HasValue)
            {
                cascadeDeleteSyntax.OnDelete(cascadeDelete.Value ? Rule.Cascade : Rule.None);
            }

            // An index on the referencing column, for the joins and deletes that go through the key.
            if (createIndex)
            {
                // Example: fromTable Steps and fromColumn RunId give IX_Steps_RunId.
                migration.Create.Index($"IX_{fromTable}_{fromColumn}").OnTable(fromTable).InSchema(schema).OnColumn(fromColumn);
            }
        }

        /// <summary>
        /// Adds IsDeleted (not null, default false), Deleted (nullable datetime) and DeletedBy
        /// (nullable GUID). The default is what lets the not-null column be added to a table that
        /// already has rows.
        /// </summary>
        public static void CreateSoftDeleteColumns(this MigrationBase migration, string table, string schema)
        {
            migration.Create
                .Column("IsDeleted")
                .OnTable(table)
                .InSchema(schema)
                .AsBoolean()
                .NotNullable()
                .WithDefaultValue(false);
            migration.Create
                .Column("Deleted")
                .OnTable(table)
                .InSchema(schema)
                .AsDateTime()
                .Nullable();
            migration.Create
                .Column("DeletedBy")
                .OnTable(table)
                .InSchema(schema)
                .AsGuid()
                .Nullable();
        }

        /// <summary>
        /// Only creates &lt;table&gt;_Seq; no column is tied to it here.
        /// </summary>
        public static void AddTableSequence(this Migration migration, string schema, string tableName)
        {
            migration.Execute.Sql($@"
                    CREATE SEQUENCE [{schema}].[{tableName + "_Seq"}]
                        AS [INT]
                        START WITH 1
                        MINVALUE 1
                        MAXVALUE 2147483647
                        INCREMENT BY 1
                        CACHE 100 
                ");
        }

        /// <summary>
        /// Creates the same sequence as AddTableSequence, then a default named
        /// DF_&lt;table&gt;_&lt;column&gt; that draws FastGuidSeq values from it. For that reason
        /// it is not combined with AddTableSequence on the same table, since the sequence would be
        /// created twice.
        /// </summary>
        public static void AddFastGuidForColumn(this Migration migration, string schema, string table, string column)
        {
            migration.Execute.Sql($@"
                    CREATE SEQUENCE [{schema}].[{table + "_Seq"}]
                        AS [INT]
                        START WITH 1
                        MINVALUE 1
                        MAXVALUE 2147483647
                        INCREMENT BY 1
                        CACHE 100 
                ");
            migration.Execute.Sql($@"
                ALTER TABLE [{schema}].[{table}] ADD CONSTRAINT ""DF_{table}_{column}"" 
                DEFAULT (dbo.FastGuidSeq(NEWID(), NEXT VALUE FOR [{schema}].[{table}_Seq] )) FOR {column}");
        }

        public static void RemoveFastGuidForColumn(this Migration migration, string schema, string table, string column)
        {
            // Undoes AddFastGuidForColumn; the default goes first because it references the
            // sequence.
            migration.Delete.DefaultConstraint()
                .OnTable(table)
                .InSchema(schema)
                .OnColumn(column);
            migration.Delete.Sequence(table + "_Seq")
                .InSchema(schema);
        }
    }
}
