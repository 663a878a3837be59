using UiPath.Semantic.Activities.Services;
using System.Drawing;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.UIAutomationNext.Extensions;

namespace UiPath.Semantic.Activities.Extensions
{
    internal static class SchemaExtensions
    {
        #region IsUnstructured

        /// <summary>
        /// AC: A schema is considered `unstructured` when technology is GPT, QuestionAnswer, SingleInput,
        /// and whenever the Technology is Excel / GoogleSheet and the sheet does not contain any table detected.
        /// </summary>
        /// <param name="schema"></param>
        /// <returns></returns>
        public static bool IsUnstructured(this Schema? schema)
        {
            // A null schema is not treated as unstructured; callers get false rather than an
            // exception.
            if (schema is null)
                return false;

            switch (schema.Technology)
            {
                case DetectionType.GPT:
                case DetectionType.QuestionAnswer:
                case DetectionType.SingleInput:
                    return true;
                case DetectionType.Excel:
                case DetectionType.GoogleSheet:
                    // A spreadsheet counts as unstructured only when no table was detected. A
                    // spreadsheet with tables falls through to false.
                    if (schema.Tables.IsNullOrEmpty())
                    {
                        return true;
                    }
                    break;
            }

            return false;
        }

        #endregion

        #region Row Extensios

        /// <summary>
        /// Returns an enumerable of schema elements for each available row.
        /// For a schema without tables, it returns all the plain elements.
        /// </summary>
        /// <param name="schema"></param>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public static IEnumerable<ISchemaElement[]> GetRows(this Schema schema)
        {
            // The row count is read again on every pass, and each row is rebuilt from scratch. An
            // empty schema has a count of 0, so it yields nothing.
            for (var rowNumber = 0; rowNumber < schema.GetRowCount(); rowNumber++)
            {
                yield return schema.GetRow(rowNumber);
            }
        }

        /// <summary>
        /// Returns an enumerable of schema elements starting from `startIdx`..`startIdx`+`length`
        /// For a schema without tables, it always returns 1 row: the one containing the plain elements.
        /// </summary>
        /// <param name="schema"></param>
        /// <param name="startIdx"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static IEnumerable<ISchemaElement[]> GetRows(this Schema schema, int startIdx, int length)
        {
            // Example: startIdx 2, length 3 and 4 rows give last 4, capped to 3, so rows 2 and 3
            // are yielded. With startIdx -2 and length 3, last is 0, so only row 0 is yielded. A
            // length of 0 or less yields nothing.
            int lastRowNumber = startIdx + length - 1; // inclusive
            int maxLastRowNumber = Math.Min(schema.GetRowCount() - 1, lastRowNumber);
            int firstRowNumber = Math.Max(0, startIdx);
            for (var rowNumber = firstRowNumber; rowNumber <= maxLastRowNumber; rowNumber++)
            {
                yield return schema.GetRow(rowNumber);
            }
        }

        /// <summary>
        /// Returns all schema elements for a particular row.
        /// Elements without a corresponding row will be null.
        /// For example, if table 1 has 3 rows and table 2 has 6 rows
        /// and rowNumber = 4, then the 4th element of table 1 collection will be null.
        /// For a schema without tables, the substitute of rowNumber = 0 is allowed.
        /// </summary>
        /// <param name="schema"></param>
        /// <param name="rowNumber"></param>
        public static ISchemaElement[] GetRow(this Schema schema, int rowNumber)
        {
            // Only single-row schemas reject rowNumber above 0. An empty schema has 0 rows, so it
            // is not single-row and is not checked here.
            if (schema.IsSingleRow() && rowNumber > 0)
                throw new ArgumentOutOfRangeException(nameof(rowNumber));

            // Plain elements always come first, then table cells in table order. This keeps each
            // column at the same index in every row.
            List<ISchemaElement> plainElements = new();
            foreach (var element in schema.PlainElements)
            {
                plainElements.Add(element);
            }

            List<ISchemaElement?> elements = new();
            elements.AddRange(plainElements.ToArray());

            foreach (var table in schema.Tables)
            {
                elements.AddRange(table.GetRow(rowNumber));
            }

            return elements.ToArray();
        }

        /// <summary>
        /// Returns the number of elements that shape the rows of an entire schema.
        /// For a schema without tables, it always returns 1 row: the one containing the plain elements. In this case, it could be an empty one
        /// </summary>
        /// <param name="schema"></param>
        /// <returns></returns>
        public static int GetRowCount(this Schema? schema)
        {
            if (schema is null || schema.IsEmpty)
            {
                return 0;
            }
            // An empty schema has 0 rows. A non-empty schema without tables counts as 1 row of
            // plain elements.
            return schema.Tables.MaxOrDefault(table => table.GetRowCount(), 1);
        }

        /// <summary>
        /// Unlike the overload above, a null or empty schema gives 1 here. An empty definitions
        /// array gives 0.
        /// </summary>
        public static int GetRowCount(this Schema schema, SchemaColumnDefinition[] definitions)
        {
            if (schema is null || schema.IsEmpty)
            {
                return 1;
            }
            if (definitions.IsNullOrEmpty())
            {
                return 0;
            }

            ISet<string> tableIdentifiers = definitions.Where(def => def.TableIdentifier != null).Select(def => def.TableIdentifier!).ToSet();
            // When the definitions refer only to plain elements, there is one row.
            if (!tableIdentifiers.Any())
            {
                return 1;
            }
            // Only tables named by the definitions count, so larger unrelated tables do not
            // inflate the result.
            return schema.Tables.Where(table => tableIdentifiers.Contains(table.Key)).MaxOrDefault(table => table.GetRowCount(), 1);
        }

        public static bool IsSingleRow(this Schema schema)
        {
            // This is false for an empty schema, whose count is 0.
            return schema.GetRowCount() == 1;
        }

        #endregion

        #region Real Schema (ISchemaElements)

        /// <summary>
        /// Gets an array that contains all the elements for a particular column based on the provided `SchemaColumnDefinition`.
        /// </summary>
        /// <param name="schema"></param>
        /// <param name="columnDefinition"></param>
        /// <returns></returns>
        public static ISchemaElement?[] GetColumnElements(this Schema schema, SchemaColumnDefinition columnDefinition)
        {
            if (columnDefinition == null)
                return Array.Empty<ISchemaElement>();

            if (columnDefinition.TableIdentifier != null)
            {
                // An unknown table key gives an empty array, not nulls.
                var tableWithTheSameKey = schema.Tables?.FirstOrDefault(table => table.Key == columnDefinition.TableIdentifier);
                if (tableWithTheSameKey == null)
                    return Array.Empty<ISchemaElement>();

                var tableElements = new List<ISchemaElement?>();
                foreach (var row in tableWithTheSameKey.GetRows())
                {
                    // There is one entry per table row, null where that row has no cell with the
                    // column name. The length equals the table's row count.
                    tableElements.Add(row.FirstOrDefault(e => e.GetColumnName() == columnDefinition.ColumnName));
                }
                return tableElements.ToArray();
            }

            // A plain column always gives a one-item array, which is [null] when no element
            // matches.
            return new[] { schema.PlainElements.FirstOrDefault(e => e.GetColumnName() == columnDefinition.ColumnName) };
        }

        #endregion

        #region Columns

        /// <summary>
        /// Gets an enumerable of all the columns of the schema.
        /// </summary>
        /// <param name="schema"></param>
        public static IEnumerable<SchemaColumnDefinition> GetColumns(this Schema? schema)
        {
            if (schema is null || schema.IsEmpty)
                yield break;

            foreach (var element in schema.PlainElements)
            {
                yield return SchemaColumnDefinition.From(element);
            }
            // Table columns come from row 0 only, so columns present only in later rows are not
            // listed.
            if (!schema.Tables.IsNullOrEmpty()) // take all columns from first row
            {
                foreach (var table in schema.Tables)
                {
                    foreach (var cell in table.GetRow(0))
                    {
                        yield return SchemaColumnDefinition.From(cell);
                    }
                }
            }
        }

        #endregion

        #region GetElements

        /// <summary>
        /// Returns all plain elements of the schema, plus the elements/cells of the first row from each table.
        /// </summary>
        /// <param name="schema"></param>
        /// <returns></returns>
        public static IEnumerable<ISchemaElement> GetElements(this Schema schema)
        {
            // This is row 0 built by GetRow: plain elements followed by the first row of each
            // table.
            return schema.GetRow(0);
        }

        /// <summary>
        /// Gets elements with drawing bounds specified
        /// </summary>
        /// <param name="schema"></param>
        /// <returns></returns>
        public static IEnumerable<ISchemaElement> GetElementsWithBounds(this Schema schema)
        {
            // Elements whose bounds equal Rectangle.Empty are dropped.
            return schema.GetElements().Where(e => e.Bounds != Rectangle.Empty);
        }

        /// <summary>
        /// Gets tables with drawing bounds specified
        /// </summary>
        /// <param name="schema"></param>
        /// <returns></returns>
        public static IEnumerable<SchemaElementTable> GetTablesWithBounds(this Schema schema)
        {
            // Bounds may be null. A null Tables collection gives an empty sequence.
            return schema.Tables?.Where(t => t.Bounds is not null && t.Bounds != Rectangle.Empty) ?? Enumerable.Empty<SchemaElementTable>();
        }

        #endregion

        #region Elements of the mapper

        /// <summary>
        /// Every element of the schema, the plain ones and then every cell of every table row, that the predicate
        /// keeps (all of them without one).
        /// </summary>
        public static IEnumerable<ISchemaElement> GetAll(this Schema schema, Func<ISchemaElement, bool>? predicate = null)
        {
            var elements = (schema.PlainElements ?? Array.Empty<SchemaElement>()).Cast<ISchemaElement>()
                .Concat(schema.Tables?.SelectMany(t => t.GetRows().SelectMany(r => r)).Cast<ISchemaElement>() ?? Enumerable.Empty<ISchemaElement>());
            return predicate == null ? elements : elements.Where(predicate);
        }

        public static bool EqualsByKeys(this Schema? schema, Schema? other) => SchemaEqualityComparerByKeys.Default.Equals(schema, other);

        /// <summary>
        /// The id that the telemetry events of one schema share: its indication's, which the schema's reloads and
        /// clones keep (the schema's own id when it has no indication).
        /// </summary>
        public static string GetTelemetrySchemaIdentifier(this Schema schema) => schema.IndicateElementData?.Id ?? schema.Id;

        /// <summary>Whether the schema holds page (DOM) elements whose analysis the data collection may send.</summary>
        public static bool CanCollectMetadata(this Schema schema) => schema.RawElements?.OfType<DOMRawUiNodeElement>().Any() == true;

        /// <summary>The message for a source schema that could not be loaded: none at all, or one without elements.</summary>
        public static string GetUnableToLoadMessage(this Schema? schema) =>
            schema is null ? "The copied data could not be loaded." : "The copied data holds no fields to paste.";

        /// <summary>Whether the identifiers of the schema's document are still being looked up.</summary>
        public static bool IsWaitingForDocumentIdentifiers(this Schema schema) =>
            schema.IndicateElementData?.DocumentIdentifiersContext?.IsRunning == true;

        /// <summary>
        /// A copy of the schema without the element of the identifier: a plain element, or the column of a table
        /// cell (table:column). The schema itself is not changed.
        /// </summary>
        public static Schema RemoveSchemaElement(this Schema schema, string identifier)
        {
            var tables = schema.Tables?.Select(table =>
            {
                var prefix = table.Key + ":";
                if (identifier == null || !identifier.StartsWith(prefix, StringComparison.Ordinal))
                {
                    return table;
                }

                var copy = table.DeepCloneByRows(Enumerable.Range(0, table.GetRowCount()));
                copy.RemoveColumn(identifier.Substring(prefix.Length));
                return copy;
            }).ToArray();
            return schema.Clone(plainElements: schema.PlainElements?.Where(e => e.GetIdentifier() != identifier).ToArray(), tables: tables)!;
        }

        /// <summary>A copy of the schema without the plain elements that the query gave (matched without case).</summary>
        public static Schema RemoveSchemaElements(this Schema schema, string query) =>
            schema.Clone(plainElements: schema.PlainElements?.Where(e => !string.Equals(e.GetQuery(), query, StringComparison.OrdinalIgnoreCase)).ToArray())!;

        /// <summary>A copy of the schema with the elements added after its plain elements.</summary>
        public static Schema AddSchemaElements(this Schema schema, IEnumerable<ISchemaElement> elements) =>
            schema.Clone(plainElements: (schema.PlainElements ?? Array.Empty<SchemaElement>()).Concat(elements.OfType<SchemaElement>()).ToArray())!;

        /// <summary>The cells of a table's column (by its name), row by row; rows without the column are skipped.</summary>
        public static IEnumerable<SchemaElementCell> GetColumnElements(this SchemaElementTable table, string columnName) =>
            table.GetRows().Select(row => row.FirstOrDefault(c => c.GetColumnName() == columnName || c.Key == columnName)).Where(c => c != null)!;

        /// <summary>
        /// A table holding copies of the given rows only (rows the table does not have are skipped), in the order
        /// given.
        /// </summary>
        public static SchemaElementTable DeepCloneByRows(this SchemaElementTable table, IEnumerable<int> rowIndexes)
        {
            var rows = table.GetRows().ToArray();
            var copy = new SchemaElementTable(table.Key, table.RawElement) { Bounds = table.Bounds };
            foreach (var index in rowIndexes.Where(i => i >= 0 && i < rows.Length))
            {
                copy.AddRow(new SchemaElementRow(rows[index].Select(cell => (SchemaElementCell)cell.Clone())));
            }

            return copy;
        }

        #endregion

        #region Boolean

        public static bool IsEmptySchema(this Schema? schema, bool isSource)
        {
            if (schema is null)
                return true;

            // A non-empty schema is never reported empty.
            if (schema.IsEmpty)
            {
                if (isSource)
                {
                    // An empty lazy source is not reported empty.
                    if (schema.IsLazy)
                        return false;

                    return true;
                }
                else if (schema.Technology is not (DetectionType.Excel or DetectionType.GoogleSheet))
                {
                    return true;
                }
            }
            return false;
        }

        #endregion
    }
}
