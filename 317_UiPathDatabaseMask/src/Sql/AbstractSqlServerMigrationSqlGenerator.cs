using System;
using System.Data.Entity.Infrastructure.Annotations;
using System.Data.Entity.Migrations.Model;
using System.Data.Entity.Migrations.Utilities;
using System.Data.Entity.SqlServer;

namespace UiPath.DatabaseMask.Sql {
    /// <summary>
    /// Custom implementation of the <see cref="SqlServerMigrationSqlGenerator"> that implements methods of the SqlGenerator that Microsoft left incomplete
    /// </summary>
    public abstract class AbstractSqlServerMigrationSqlGenerator : SqlServerMigrationSqlGenerator {
        /// <summary>
        /// Writes the statements for an <see cref="AlterColumnOperation"> to the given writer
        /// </summary> 
        /// <param name="alterColumnOperation"> The operation being processed.</param>
        /// <param name="writer">The writer to which the statements are written</param>
        protected virtual void GenerateToWriter(AlterColumnOperation alterColumnOperation, IndentedTextWriter writer) {
            // Checked before anything is written so that no half-built statement reaches the
            // writer.
            if (alterColumnOperation == null)
                throw new ArgumentNullException("alterColumnOperation");

            var column = alterColumnOperation.Column;

            // The existing default constraint has to go first, because SQL Server refuses to alter
            // a column that a constraint depends on.
            DropDefaultConstraint(alterColumnOperation.Table, column.Name, writer);

            writer.Write("ALTER TABLE ");
            writer.Write(Name(alterColumnOperation.Table));
            writer.Write(" ALTER COLUMN ");
            writer.Write(Quote(column.Name));
            writer.Write(" ");
            writer.Write(BuildColumnType(column));
            // A null IsNullable counts as nullable, so only an explicit false writes NOT NULL.
            if (column.IsNullable != null && !column.IsNullable.Value)
                writer.Write(" NOT");

            writer.Write(" NULL");

            // A default constraint is re-created only when the column defines one, either as a
            // value or as raw SQL.
            if (column.DefaultValue != null || !string.IsNullOrWhiteSpace(column.DefaultValueSql)) {
                writer.WriteLine();
                writer.Write("ALTER TABLE ");
                writer.Write(Name(alterColumnOperation.Table));
                writer.Write(" ADD CONSTRAINT ");
                // The constraint name comes from the table and column, for example
                // DF_dbo.Users_Email for a table named dbo.Users and a column named Email.
                writer.Write(Quote("DF_" + alterColumnOperation.Table + "_" + column.Name));
                writer.Write(" DEFAULT ");
                // The cast to dynamic picks the Generate overload that matches the runtime type of
                // the default value.
                writer.Write(column.DefaultValue != null ? Generate((dynamic)column.DefaultValue) : column.DefaultValueSql);
                writer.Write(" FOR ");
                writer.Write(Quote(column.Name));
            }

            writer.WriteLine();
        }
    }
}
