/*
 * Exposes an extraction result to business rules as an IDataContext, shaped by the taxonomy of the
 * result's document type. Simple fields are read through GetValues, and table fields through
 * GetTable, which returns a table context whose rows are flat dictionaries. Each row holds its own
 * cells plus the values of every top-level field that is not a table or lines field. An expression
 * evaluated against a row can therefore mix column fields and header fields.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.BusinessRules;
using UiPath.DocumentProcessing.Contracts.Results;
using UiPath.DocumentProcessing.Contracts.Taxonomy;

namespace UiPath.TorvaVio.BusinessRules.Data
{
    public class ExtractionResultDataContext : IDataContext
    {
        private readonly Field[] _taxonomyFields;
        private readonly ExtractionResult _extractionResult;

        public ExtractionResultDataContext(DocumentTaxonomy taxonomy, ExtractionResult extractionResult)
        {
            _extractionResult = extractionResult;
            // The field list is fixed at construction for the result's document type, and
            // GetValues and every row build depend on it.
            _taxonomyFields = taxonomy.GetFields(extractionResult.GetDocumentType());
        }

        public FieldValue[] GetValues(string fieldId)
        {
            var values = _extractionResult.GetSimpleFieldValues(fieldId);
            var taxonomyField = _taxonomyFields.FirstOrDefault(f => f.FieldId == fieldId);

            // Fields absent from the taxonomy yield an empty array even when the result holds
            // values for them.
            if (taxonomyField == null)
            {
                return new FieldValue[] { };
            }

            // A single-value field that came back with several values is cut to its first one;
            // three candidate totals give only values[0].
            if (!taxonomyField.IsMultiValue && values.Length > 1)
            {
                return new[] { new FieldValue(values[0].Value, values[0].DerivedValue) };
            }

            return values.Select(v => new FieldValue(v.Value, v.DerivedValue)).ToArray();
        }

        public bool GetTable(string fieldId, out ITableContext table)
        {
            table = null;
            ResultsDataPoint tablePoint = _extractionResult.GetFields(dp => dp.FieldId == fieldId).FirstOrDefault();
            // Only the first data point with this id is checked. A missing field, a non-table
            // field or one with no values reports false and leaves table null.
            if (tablePoint == null ||
                tablePoint.FieldType != FieldType.Table ||
                tablePoint.Values.Length == 0)
            {
                return false;
            }

            // Only the first table value (index 0) is exposed. The outer context is passed so that
            // rows can pull in top-level fields.
            TableFieldValue[][] tableValues = _extractionResult.GetTableFieldValue(fieldId, /*valueIdx=*/ 0);
            table = new ExtractionTableContext(tableValues, this);
            return true;
        }

        private class ExtractionTableContext : ITableContext
        {
            private readonly TableFieldValue[][] _tableFieldValues;
            private readonly ExtractionResultDataContext _outerContext;

            public ExtractionTableContext(TableFieldValue[][] tableFieldValues, ExtractionResultDataContext outerContext)
            {
                _tableFieldValues = tableFieldValues;
                _outerContext = outerContext;
            }
            
            public int Count => _tableFieldValues.Length;
            
            /// <summary>
            /// An index outside 0..Count-1 fails on the array access. Top-level values are looked
            /// up again for every row.
            /// </summary>
            public IDataContext GetRow(int index)
            {
                var row = _tableFieldValues[index];
                var emptyRowContext = new Dictionary<string, FieldValue[]>();
                // add the current row's context (table values)
                foreach (var fieldValue in row)
                {
                    // Dictionary.Add throws on a repeated key, so two cells with the same column
                    // id in one row raise ArgumentException.
                    emptyRowContext.Add(fieldValue.ColumnId, new[] { new FieldValue(fieldValue.Value, fieldValue.DerivedValue) });
                }

                // add context for top level fields
                foreach (var columnField in _outerContext._taxonomyFields)
                {
                    if (columnField.Type == FieldType.Table || columnField.Type == FieldType.Lines)
                    {
                        continue; // ignore tables and lines
                    }
                    var fieldValues = _outerContext.GetValues(columnField.FieldId);
                    // The same Add rule applies here: a top-level field id equal to a column id
                    // makes the row build throw.
                    emptyRowContext.Add(columnField.FieldId, fieldValues);
                }
                return new ExtractionRowContext(emptyRowContext);
            }
        }

        private class ExtractionRowContext : IDataContext
        {
            private readonly Dictionary<string, FieldValue[]> _rowContext;

            public ExtractionRowContext(Dictionary<string, FieldValue[]> rowContext)
            {
                _rowContext = rowContext;
            }

            public bool GetTable(string fieldId, out ITableContext table)
            {
                throw new System.NotImplementedException();
            }

            public FieldValue[] GetValues(string fieldId)
            {
                // An unknown id leaves values at its default, so null is returned rather than an
                // empty array.
                _rowContext.TryGetValue(fieldId, out var values);
                return values;
            }
        }
    }
}
