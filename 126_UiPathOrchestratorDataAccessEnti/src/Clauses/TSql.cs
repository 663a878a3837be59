using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations.Clauses
{
    /// <summary>
    /// T-SQL that the migrations run: scripts kept as resources of this assembly, and index
    /// statements that the migration builder can't write (included columns, filters).
    /// </summary>
    public static class TSql
    {
        /// <summary>
        /// The text of the script FILE of the migration FOLDER, an embedded resource whose name
        /// ends with "FOLDER.FILE".
        /// </summary>
        public static string GetSqlFromResouce(string folder, string file)
        {
            var assembly = typeof(TSql).Assembly;
            var suffix = $"{folder}.{file}";
            var name = assembly.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith(suffix, StringComparison.OrdinalIgnoreCase))
                ?? throw new FileNotFoundException($"The migration script '{suffix}' is not among the resources of {assembly.GetName().Name}.");
            using var reader = new StreamReader(assembly.GetManifestResourceStream(name));
            return reader.ReadToEnd();
        }

        public static class Indexes
        {
            public static string CreateIndex(string table, string[] columns, string predicate, bool unique = false, string name = null, bool clustered = false)
                => Build(table, columns, null, predicate, unique, name, clustered, false);

            public static string CreateIndex(string table, string[] columns, string where, bool isUnique, string name = null)
                => Build(table, columns, null, where, isUnique, name, false, false);

            public static string CreateIndex(string table, string[] columns, string[] includeColumns = null, string whereClause = null, bool unique = false, string indexName = null, bool clustered = false)
                => Build(table, columns, includeColumns, whereClause, unique, indexName, clustered, false);

            public static string CreateIndex(string table, string[] columns, string[] includeColumns, string predicate, string name, bool ignoreDupKey = false, bool unique = false, bool clustered = false)
                => Build(table, columns, includeColumns, predicate, unique, name, clustered, ignoreDupKey);

            /// <summary>
            /// CREATE [UNIQUE] [NON]CLUSTERED INDEX, named IX_ and the columns when no name is
            /// given; the table may carry its schema ("dbo.Jobs").
            /// </summary>
            private static string Build(string table, string[] columns, string[] includeColumns, string where, bool unique, string name, bool clustered, bool ignoreDupKey)
            {
                name ??= "IX_" + string.Join("_", columns);
                var sql = $"CREATE {(unique ? "UNIQUE " : "")}{(clustered ? "CLUSTERED" : "NONCLUSTERED")} INDEX [{name}] ON {Quote(table)} ({string.Join(", ", columns.Select(c => $"[{c}]"))})";
                if (includeColumns != null && includeColumns.Length > 0)
                    sql += $" INCLUDE ({string.Join(", ", includeColumns.Select(c => $"[{c}]"))})";
                if (!string.IsNullOrEmpty(where))
                    sql += $" WHERE {where}";
                if (ignoreDupKey)
                    sql += " WITH (IGNORE_DUP_KEY = ON)";
                return sql;
            }

            private static string Quote(string table) => string.Join(".", table.Split('.').Select(p => p.StartsWith("[") ? p : $"[{p}]"));
        }
    }
}
