/*
 * Extension methods on a FluentMigrator migration that give a column a SQL default drawn from a
 * new per-table INT sequence, and undo it again. The add path runs two raw SQL batches: it creates
 * the sequence `<table>_Seq`, then adds a default constraint calling rbac.FastGuidSeq with NEWID()
 * and the sequence's next value. The remove path drops that default and then the sequence.
 */
using FluentMigrator;

namespace UiPath.Platform.Rbac.Persistence.Migrations
{
    public static class MigrationHelper
    {
        public static void AddFastGuidForColumn(
            this Migration migration,
            string schema,
            string table,
            string column)
        {
            // The sequence is named after the table, not the column, so only one column per table
            // can use this; a second call for the same table fails because the sequence already
            // exists.
            migration.Execute.Sql($@"
                    CREATE SEQUENCE [{QuoteName(schema)}].[{QuoteName(table + "_Seq")}]
                        AS [INT]
                        START WITH 1
                        MINVALUE 1
                        MAXVALUE 2147483647
                        INCREMENT BY 1
                        CACHE 100 
                ");

            migration.Execute.Sql($@"
                ALTER TABLE [{QuoteName(schema)}].[{QuoteName(table)}] ADD CONSTRAINT ""{QuoteConstraintName($"DF_{table}_{column}")}"" 
                DEFAULT (rbac.FastGuidSeq(NEWID(), NEXT VALUE FOR [{QuoteName(schema)}].[{QuoteName(table + "_Seq")}] )) FOR [{QuoteName(column)}]");
        }

        public static void RemoveFastGuidForColumn(
            this Migration migration,
            string schema,
            string table,
            string column)
        {
            // The default constraint references the sequence, so it is dropped before the
            // sequence.
            migration.Delete
                .DefaultConstraint()
                .OnTable(table)
                .InSchema(schema)
                .OnColumn(column);

            migration.Delete
                .Sequence(table + "_Seq")
                .InSchema(schema);
        }

        /// <summary>
        /// Doubles each closing bracket so the name can sit inside [...], e.g. "a]b" becomes
        /// "a]]b"; null stays null.
        /// </summary>
        private static string QuoteName(string name)
        {
            return name?.Replace("]", "]]");
        }

        /// <summary>
        /// Doubles each double quote so the name can sit inside "..." in the ALTER TABLE text.
        /// </summary>
        private static string QuoteConstraintName(string name)
        {
            return name?.Replace("\"", "\"\"");
        }
    }
}
