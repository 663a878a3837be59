/*
 * When a CreateIndexOperation carries Filter or Include anonymous arguments, as placed by
 * ExtendedIndexCodeGenerator, this writes the SQL Server CREATE INDEX statement itself. Every
 * other index goes to the base generator.
 */
using System.Data.Common;
using System.Data.Entity.Migrations.Model;
using System.Data.Entity.Migrations.Utilities;
using System.Data.Entity.SqlServer;
using UiPath.Scheduler.EntityFramework.Extensions;

namespace UiPath.Scheduler.EntityFramework.IndexExtensions
{
    public class ExtendedIndexSqlGenerator : SqlServerMigrationSqlGenerator
    {
        protected override void Generate(CreateIndexOperation createIndexOperation)
        {
            if (createIndexOperation.AnonymousArguments.ContainsKey("Filter") ||
                createIndexOperation.AnonymousArguments.ContainsKey("Include"))
            {
                // Clauses follow SQL Server's order: key columns, then INCLUDE, then WHERE. A
                // result might be CREATE UNIQUE INDEX [IX_A] ON [dbo].[T]([A]) INCLUDE ([C]) WHERE
                // [A] IS NOT NULL.
                using (IndentedTextWriter writer = Writer())
                {
                    writer.Write("CREATE ");

                    if (createIndexOperation.IsUnique)
                    {
                        writer.Write("UNIQUE ");
                    }
                    // Without CLUSTERED, SQL Server creates a nonclustered index.
                    if (createIndexOperation.IsClustered)
                    {
                        writer.Write("CLUSTERED ");
                    }

                    writer.Write("INDEX ");
                    writer.Write(Quote(createIndexOperation.Name));
                    writer.Write(" ON ");
                    writer.Write(Name(createIndexOperation.Table));
                    writer.Write("(");
                    writer.Write(createIndexOperation.Columns.Join(Quote, ", "));
                    writer.Write(")");

                    object include;
                    // The Include text is inserted as is; ExtendedIndexCodeGenerator has already
                    // bracketed each column name in it.
                    if (createIndexOperation.AnonymousArguments.TryGetValue("Include", out include))
                    {
                        writer.Write($" INCLUDE ({include})");
                    }

                    object filter;
                    // The filter text is placed after WHERE unchanged, with no quoting.
                    if (createIndexOperation.AnonymousArguments.TryGetValue("Filter", out filter))
                    {
                        writer.Write($" WHERE {filter}");
                    }

                    // Statement adds the text written so far as a migration SQL statement.
                    Statement(writer);
                }
            }
            else
            {
                base.Generate(createIndexOperation);
            }
        }
    }
}
