/*
 * Builds Table DataPoints from per-cell data points. Every table has one ExtractedValue whose two
 * components are a "Header" row DataPoint at index 0 and a "Body" DataPoint at index 1, whose
 * values are the rows; MergeTables and NormalizeTable rely on that layout. The public entry points
 * first turn cells into row values with GetRowValues, which orders cells by the table field's
 * Components and fills absent columns with missing cells. The private CreateDenormalized then
 * assembles header, body, confidence and text type. Create also runs NormalizeTable, which turns a
 * table without rows into an empty missing table; the public CreateDenormalized skips that step.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.DocumentProcessing.Contracts.Results;
using UiPath.DocumentProcessing.Contracts.Taxonomy;
using UiPath.TorvaVio.Data.Utils;
using UiPath.TorvaVio.Utils;
using Field = UiPath.DocumentProcessing.Contracts.Taxonomy.Field;
using FieldType = UiPath.DocumentProcessing.Contracts.Taxonomy.FieldType;

namespace UiPath.TorvaVio.Data.Extraction
{
    /// <summary>
    /// Provides the ability to create table <see cref="DataPoint"/>s from cell and header data points.
    /// </summary>
    internal static class TableDataPointFactory
    {
        private const float DefaultConfidence = 1.0f;
        internal const int DefaultDataVersion = 0;
        
        /// <summary>
        /// Each dictionary is one row keyed by cell field id, and row order is kept. No headers are
        /// passed, so every column gets a default header named after its field. If no row has a
        /// non-missing cell, NormalizeTable returns an empty missing table.
        /// </summary>
        public static DataPoint Create(Field tableField, IEnumerable<Dictionary<string, DataPoint>> cellDataPoints)
        {
            var rows = GetRowValues(tableField.Components, cellDataPoints);
            return Create(tableField, ImmutableArray<DataPoint>.Empty, rows);
        }
        
        /// <summary>
        /// Creates a <see cref="DataPoint"/> of type <see cref="UiPath.DocumentProcessing.Contracts.Taxonomy.FieldType.Table"/> with the provided header and table cell data points.
        /// </summary>
        /// <param name="tableField">The field of the table, ignoring header data points.</param>
        /// <param name="headerCells">The table header data point (first or last). Can be null if the table does not have a header)</param>
        /// <param name="bodyCells">The cell data points, row by row; cells are matched to the table columns by field id.</param>
        public static DataPoint CreateDenormalized(Field tableField, DataPoint[] headerCells, DataPoint[][] bodyCells)
        {
            // Null cells are dropped before indexing by FieldId. ToDictionary throws if two cells
            // in a row share a FieldId. The dictionary uses the default string comparer, so cell
            // lookup in GetRowValues is case-sensitive, unlike header matching.
            var dataPointRows = bodyCells.Select(row => row.Where(cell => cell != null).ToDictionary(cell => cell.FieldId));
            var rows          = GetRowValues(tableField.Components, dataPointRows);
            // This resolves to the private overload, so the result is not normalized. A null
            // headerCells is tolerated by ConstructTableHeader.
            return CreateDenormalized(tableField, headerCells, rows);
        }
        
        public static DataPoint MergeTables(Field field, IReadOnlyList<DataPoint> tables)
        {
            // Reads each table's header cells from Values.First().Components[0] and groups them by
            // field id, ignoring case. Within a group, the first header that references a token
            // with a non-empty box wins; otherwise the group's first header is used. Example: two
            // tables both have a Qty header, but only the second has a located box, so the second
            // one is kept.
            var tableHeaders = tables.SelectMany(table => table.Values.First().Components[0].Values[0].Components).GroupBy(header => header.FieldId, StringComparer.OrdinalIgnoreCase).Select(group =>
                group.FirstOrDefault(header => header.Values.Any(value => value.Reference != null && value.Reference.Tokens.Any(t => t.Boxes.Any(b => b.IsEmpty == false)))) ?? group.First())
                .ToList();

            // Body rows of all tables (Components[1]) are concatenated in the order of the tables
            // list. They are not re-matched to columns, so they keep the cell layout they were
            // built with.
            var tableRows = tables.SelectMany(table => table.Values.First().Components[1].Values).ToList();
            
            // Create matches the merged headers back to field's components. Headers for columns
            // that field lacks are dropped, and absent columns get default headers.
            return Create(field, tableHeaders, tableRows);
        }

        public static DataPoint NormalizeTable(DataPoint table)
        {
            // A table already marked missing is returned untouched; it may have no values, so it
            // must not reach the Values.First() below.
            if (table.IsMissing)
            {
                return table;
            }

            // Index 1 is the Body component. It is missing only when there were no rows, and then
            // the whole table collapses into a missing Table with no values.
            if (table.Values.First().Components[1].IsMissing)
            {
                return CreateEmptyTable(table.FieldId, table.FieldName);
            }

            return table;
        }

        private static DataPoint Create(Field tableField, IReadOnlyList<DataPoint> headerValues, IReadOnlyList<ExtractedValue> rowValues) =>
            NormalizeTable(CreateDenormalized(tableField, headerValues, rowValues));

        /// <summary>
        /// Assembles the header row, the body and the table's single ExtractedValue. The result is
        /// never marked missing here.
        /// </summary>
        private static DataPoint CreateDenormalized(Field tableField, IReadOnlyList<DataPoint> headerValues, IReadOnlyList<ExtractedValue> rowValues)
        {
            Check.NotNull(tableField, nameof(tableField));

            // Table confidence and OCR confidence are the minimum over the rows, and both stay 0
            // when there are no rows. Example: rows with confidence 0.9 and 0.7 give 0.7.
            var confidence = 0.0f;
            var ocrConfidence = 0.0f;
            if (rowValues.Any())
            {
                confidence = rowValues.Min(c => c.Confidence);
                ocrConfidence = rowValues.Min(c => c.OcrConfidence);
            }

            var bodyDataPoint = ConstructBodyDataPoint(tableField.FieldId, rowValues);
            var tableHeader = ConstructTableHeader(tableField, headerValues);
            var children = new[] { tableHeader, bodyDataPoint };
            // Picks the most frequent text type among header and body. GroupBy keeps first-seen
            // order and OrderBy is stable, so on a 1-to-1 tie LastOrDefault picks the body's type.
            var textType = children.Select(c => c.TextType).GroupBy(t => t).OrderBy(t => t.Count()).LastOrDefault()?.Key ?? TextType.Unknown;
            
            var ev = new ExtractedValue(
                string.Empty,
                ContentReference.Empty,
                ImmutableArray<DerivedField>.Empty,
                children.ToImmutableArray(),
                confidence,
                false,
                ocrConfidence,
                textType);

            return new DataPoint(
                tableField.FieldId,
                tableField.FieldName,
                FieldType.Table,
                false,
                false,
                ResultsDataSource.Unknown,
                ImmutableArray.Create(ev),
                0,
                textType);
        }

        /// <summary>
        /// Each dictionary becomes one row value whose components follow the order of fields, not
        /// of the dictionary. Keys that match no field are ignored. An absent field gets a missing
        /// DataPoint of that column's type with no values. Row confidence and OCR confidence start
        /// at 1 and drop to the minimum over all cell values; for example, cells at 0.8 and 0.95
        /// give 0.8.
        /// </summary>
        private static ImmutableArray<ExtractedValue> GetRowValues(Field[] fields, IEnumerable<IReadOnlyDictionary<string, DataPoint>> dataPointRows)
        {
            var results = new List<ExtractedValue>();

            foreach (var row in dataPointRows)
            {
                var cellDataPoints = new List<DataPoint>();
                float confidence = 1.0f;
                float ocrConfidence = 1.0f;

                foreach (var field in fields)
                {
                    var cell = row.TryGetValue(field.FieldId, out var c) ? c : new DataPoint(field.FieldId, field.FieldName, field.Type, true, false, ResultsDataSource.Unknown, ImmutableArray<ExtractedValue>.Empty, 0);
                    if (cell.Values.Any())
                    {
                        confidence = Math.Min(confidence, cell.Values.Min(v => v.Confidence));
                        ocrConfidence = Math.Min(ocrConfidence, cell.Values.Min(v => v.OcrConfidence));
                    }

                    cellDataPoints.Add(cell);
                }
                
                // Rows in which every cell is missing are skipped, so they never reach the body or
                // lower the table confidence.
                if (cellDataPoints.Any(cdp => !cdp.IsMissing))
                {
                    // The row's text type is the most frequent among its cells. On a tie, the type
                    // first seen latest in cell order wins: types A, B, A give A, and A, B give B.
                    // cellDataPoints is non-empty here, so LastOrDefault cannot return null.
                    var ev = new ExtractedValue(
                        string.Empty,
                        ContentReference.Empty,
                        ImmutableArray<DerivedField>.Empty,
                        cellDataPoints.ToImmutableArray(),
                        confidence,
                        false,
                        ocrConfidence,
                        cellDataPoints.Select(c => c.TextType).GroupBy(t => t).OrderBy(t => t.Count()).LastOrDefault()!.Key);
                    results.Add(ev);   
                }
            }

            return results.ToImmutableArray();
        }

        /// <summary>
        /// Produces one header cell per table column, in component order. Each cell is the first
        /// supplied header whose FieldId matches ignoring case; otherwise it is a Text DataPoint
        /// whose single value is the column's FieldName at confidence 1. A null headerValues list
        /// and null entries in it are tolerated.
        /// </summary>
        private static DataPoint ConstructTableHeader(Field field, IReadOnlyCollection<DataPoint> headerValues)
        {
            var tableHeaderDataPoints = field.Components.Select(component =>
                headerValues?.FirstOrDefault(h => h != null && string.Equals(h.FieldId, component.FieldId, StringComparison.OrdinalIgnoreCase)) ?? 
                    new DataPoint(
                            component.FieldId,
                            component.FieldName,
                            FieldType.Text,
                            false,
                            false,
                            ResultsDataSource.Unknown,
                            new[] { new ExtractedValue(component.FieldName, ContentReference.Empty, ImmutableArray<DerivedField>.Empty, ImmutableArray<DataPoint>.Empty, confidence: 1, operatorConfirmed: false, ocrConfidence: 1, TextType.Unknown) }.ToImmutableArray(), 
                            0)).ToArray();

            return new DataPoint(
                TaxonomyIdBuilder.MakeFieldId(field.FieldId, "Header"),
                "Header",
                FieldType.TableRow,
                false,
                false,
                ResultsDataSource.Unknown,
                new[]{ new ExtractedValue(string.Empty, ContentReference.Empty, ImmutableArray<DerivedField>.Empty, tableHeaderDataPoints.ToImmutableArray(), confidence: 1, operatorConfirmed: false, ocrConfidence: 1, TextType.Unknown) }.ToImmutableArray(),
                0);
        }

        /// <summary>
        /// Body is missing exactly when there are no rows. Its values are the row ExtractedValues
        /// themselves, so Body.Values is the row list that MergeTables concatenates.
        /// </summary>
        private static DataPoint ConstructBodyDataPoint(string fieldId, IReadOnlyList<ExtractedValue> rowValues)
        {
            return new DataPoint(
                TaxonomyIdBuilder.MakeFieldId(fieldId, "Body"),
                "Body",
                FieldType.TableRow,
                isMissing: !rowValues.Any(),
                operatorConfirmed: false,
                ResultsDataSource.Unknown,
                rowValues.ToImmutableArray(),
                0);
        }
        
        /// <summary>
        /// Has no values at all, which is why NormalizeTable and similar code must check IsMissing
        /// before reading Values.First().
        /// </summary>
        private static DataPoint CreateEmptyTable(string fieldId, string fieldName) => new(fieldId, fieldName, FieldType.Table, true, false, ResultsDataSource.Unknown, ImmutableArray<ExtractedValue>.Empty, 0);
    }
}
