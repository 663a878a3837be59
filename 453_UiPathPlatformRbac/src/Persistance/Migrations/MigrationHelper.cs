/*
 * Extension methods that give a uniqueidentifier column a database-side default from
 * rbac.FastGuidSeq, backed by a per-table INT sequence named <table>_Seq, and that remove both
 * again.
 */
using FluentMigrator;

namespace UiPath.Platform.Rbac.Persistance.Migrations;

public static class MigrationHelper
{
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

        // The default constraint calls the function in the fixed rbac schema, so the schema-setup
        // migration must have created it first.
        migration
            .Execute
            .Sql($@"
                ALTER TABLE [{schema}].[{table}] ADD CONSTRAINT ""DF_{table}_{column}"" 
                DEFAULT (rbac.FastGuidSeq(NEWID(), NEXT VALUE FOR [{schema}].[{table}_Seq] )) FOR {column}");
    }

    public static void RemoveFastGuidForColumn(this Migration migration, string schema, string table, string column)
    {
        // The constraint is dropped before the sequence because SQL Server will not drop a
        // sequence that a default still references.
        migration
            .Delete
            .DefaultConstraint()
            .OnTable(table)
            .InSchema(schema)
            .OnColumn(column);

        migration
            .Delete
            .Sequence(table + "_Seq")
            .InSchema(schema);
    }
}
