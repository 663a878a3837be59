using System.Collections.Generic;
using System.Data.Entity.Infrastructure.Annotations;
using System.Data.Entity.Migrations.Model;
using System.Data.Entity.Migrations.Utilities;
using System.Data.Entity.SqlServer;

namespace UiPath.DatabaseMask.Sql {

    /// <summary>
    /// Custom implementation of the <see cref="SqlServerMigrationSqlGenerator"> that also manages Dynamic Masking
    /// </summary>
    public class DynamicMaskingSqlServerMigrationSqlGenerator : AbstractSqlServerMigrationSqlGenerator {
        /// <summary>
        /// The mask function text goes inside single quotes, so every caller runs it through
        /// EscapeLiteral first.
        /// </summary>
        private const string ADD_MASK_FUNCTION_SQL = "ALTER TABLE {0} ALTER COLUMN {1} ADD MASKED WITH (FUNCTION = '{2}')";
        private const string DROP_MASK_FUNCTION_SQL = "ALTER TABLE {0} ALTER COLUMN {1} DROP MASKED";
        /// <summary>
        /// The current masking function is saved into a variable before the mask is dropped,
        /// because SQL Server does not allow altering a masked column; the number keeps variable
        /// names distinct when one batch holds several of these.
        /// </summary>
        private const string DROP_MASK_IF_EXISTS_SQL = @"DECLARE @varMask{0} NVARCHAR(4000)
SELECT @varMask{0} = masking_function FROM sys.masked_columns WHERE [object_id] = OBJECT_ID('{1}') AND [name] = '{2}' AND [is_masked] = 1
IF @varMask{0} IS NOT NULL
	EXECUTE('ALTER TABLE {1} ALTER COLUMN [{2}] DROP MASKED')";
        /// <summary>
        /// Uses the variable declared by the matching drop script, so both must be built with the
        /// same number and end up in the same statement.
        /// </summary>
        private const string CREATE_MASK_IF_DELETED_SQL = @"IF @varMask{0} IS NOT NULL
	EXECUTE('ALTER TABLE {1} ALTER COLUMN [{2}] ADD MASKED WITH (FUNCTION =''' + @varMask{0} + ''')')";

        private int _varCount = 0;

        /// <summary>
        /// Overrides <see cref="MigrationSqlGenerator.Generate(AddColumnOperation)"> with the required additional generation logic
        /// </summary>
        /// <param name="addColumnOperation">The <see cref="AddColumnOperation"/> being processed.</param>
        protected override void Generate(AddColumnOperation addColumnOperation) {
            base.Generate(addColumnOperation);
            GenerateColumnMaskStatements(addColumnOperation.Column, addColumnOperation.Table);
        }

        /// <summary>
        /// Overrides <see cref="MigrationSqlGenerator.Generate(AlterColumnOperation)"> with the required additional generation logic
        /// </summary>
        /// <param name="alterColumnOperation">The <see cref="AlterColumnOperation">The operation being processed</see>
        protected override void Generate(AlterColumnOperation operation) {
            // The number is taken once and shared by the drop and re-create scripts below.
            var varNumber = _varCount++;

            using (IndentedTextWriter itw = Writer()) {
                // some expensive cleanup and generation code so that we can keep the mask, refer to the documentation for why
                itw.WriteLine(string.Format(DROP_MASK_IF_EXISTS_SQL, varNumber, Name(operation.Table), operation.Column.Name));

                // generate the alter statement
                GenerateToWriter(operation, itw);

                // if the mask annotation is specified on the column, we generate it here
                if (operation.Column.Annotations.TryGetValue(MaskAnnotation.AnnotationName, out AnnotationValues values)) { 
                    // An annotation that is being removed has a null new value, so the mask stays
                    // dropped and is not put back.
                    if (values.NewValue != null) {
                        // creates a statement that masks the column
                        itw.WriteLine(string.Format(ADD_MASK_FUNCTION_SQL, Name(operation.Table), Quote(operation.Column.Name), EscapeLiteral(values.NewValue.ToString())));
                    }
                }
                // otherwise, we create the statement that re-recreates the Mask if it was deleted
                else {
                    // With no mask annotation in the change, the saved mask (if there was one) is
                    // put back so the alter does not remove it without notice.
                    itw.WriteLine(string.Format(CREATE_MASK_IF_DELETED_SQL, varNumber, Name(operation.Table), operation.Column.Name));
                }
                // Everything goes out as a single statement so the declared variable stays in
                // scope for the re-create script.
                Statement(itw);
            }
        }

        /// <summary>
        /// Overrides <see cref="MigrationSqlGenerator.Generate(CreateTableOperation)"> with the required additional generation logic
        /// </summary>
        /// <param name="createTableOperation">The <see cref="CreateTableOperation">The operation being processed</see>
        protected override void Generate(CreateTableOperation createTableOperation) {
            base.Generate(createTableOperation);
            GenerateColumnMaskStatements(createTableOperation.Columns, createTableOperation.Name);
        }

        /// <summary>
        /// Overrides <see cref="MigrationSqlGenerator.Generate(AlterTableOperation)"> with the required additional generation logic
        /// </summary>
        /// <param name="alterTableOperation">The <see cref="AlterTableOperation">The operation being processed</see>
        protected override void Generate(AlterTableOperation alterTableOperation) {
            base.Generate(alterTableOperation);
            GenerateColumnMaskStatements(alterTableOperation.Columns, alterTableOperation.Name);
        }

        /// <summary>
        /// Overrides <see cref="MigrationSqlGenerator.Generate(MigrationOperations)"> with the required additional generation logic
        /// </summary>
        /// <param name="alterTableOperation">The <see cref="MigrationOperation">The operation being processed</see>
        protected override void Generate(MigrationOperation migrationOperation) {
            // Only the two mask operations are handled here; any other custom operation produces
            // no SQL.
            if(migrationOperation is AddMaskOperation addMaskOperation) {
                using (var writer = Writer()) {
                    // The function representation is escaped because it is placed inside a
                    // single-quoted SQL literal.
                    writer.WriteLine(ADD_MASK_FUNCTION_SQL, Name(addMaskOperation.Table), Quote(addMaskOperation.Column), EscapeLiteral(addMaskOperation.Function.GetRepresentation()));

                    Statement(writer);
                }
            } else if(migrationOperation is DropMaskOperation dropMaskOperation) {
                using (var writer = Writer()) {
                    writer.WriteLine(DROP_MASK_FUNCTION_SQL, Name(dropMaskOperation.Table), Quote(dropMaskOperation.Column));

                    Statement(writer);
                }
            }
        }

        /// <summary>
        /// Checks if the <see cref="MaskAttribute"> has been changed
        /// </summary>
        /// <param name="alterColumnOperation">The operation being processed</param>
        /// <returns>Whether the mask has been change</returns>
        private bool IsMaskAttributeChanged(AlterColumnOperation alterColumnOperation) {
            if (alterColumnOperation.Column.Annotations.TryGetValue(MaskAnnotation.AnnotationName, out AnnotationValues values)) { 
                // Compares references, so two separate objects with the same text still count as a
                // change.
                if (values.OldValue != values.NewValue && values.NewValue != null) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks if the <see cref="MaskAttribute"> has been removed
        /// </summary>
        /// <param name="alterColumnOperation">The operation being processed</param>
        /// <returns>Whether the mask has been removed</returns>
        private bool IsMaskAttributeRemoved(AlterColumnOperation alterColumnOperation) {
            if (alterColumnOperation.Column.Annotations.TryGetValue(MaskAnnotation.AnnotationName, out AnnotationValues values)) { 
                // A present annotation with a null new value means the mask was taken off the
                // column.
                return values.NewValue == null;
            }
            return false;
        }

        /// <summary>
        /// Generates the DDL statements for Masking for all columns in the list of columns
        /// </summary>
        /// <param name="columns">List of columns to operate on</param>
        /// <param name="tableName">The table name in which the columns are present</param>
        private void GenerateColumnMaskStatements(IEnumerable<ColumnModel> columns, string tableName) {
            foreach (var column in columns) {
                GenerateColumnMaskStatements(column, tableName);
            }
        }

        /// <summary>
        /// Generates the DDL statements for Masking for a particular column in the list of columns
        /// </summary>
        /// <param name="column">The column to operate on</param>
        /// <param name="tableName">The table name in which the columns are present</param>
        private void GenerateColumnMaskStatements(ColumnModel column, string tableName) {
            // Columns without a mask annotation get no masking statements at all.
            if (column.Annotations.TryGetValue(MaskAnnotation.AnnotationName, out AnnotationValues values)) {
                // A null new value means the annotation was removed, so the mask is dropped.
                if (values.NewValue == null) {
                    using (var writer = Writer()) {
                        writer.WriteLine(string.Format(DROP_MASK_FUNCTION_SQL, Name(tableName), Quote(column.Name)));

                        Statement(writer);
                    }
                } else if(values.NewValue != values.OldValue) {
                    // The as cast yields null if the value is not a string, and then the generated
                    // function text is empty.
                    var stringValue = values.NewValue as string;
                    using (var writer = Writer()) {
                        writer.WriteLine(string.Format(ADD_MASK_FUNCTION_SQL, Name(tableName), Quote(column.Name), EscapeLiteral(stringValue)));
                        Statement(writer);
                    }
                }
            }
        }

        /// <summary>
        /// Escapes a value so that it can be placed inside a SQL string literal
        /// </summary>
        /// <param name="value">The value to escape</param>
        /// <returns>The escaped value</returns>
        private static string EscapeLiteral(string value) {
            // Doubling single quotes keeps the value inside the literal; for example O'Neil
            // becomes O''Neil, and null stays null.
            return value?.Replace("'", "''");
        }
    }
}
