using System;
using System.Data;
using System.Linq;
using Newtonsoft.Json;
using UiPath.DocumentProcessing.Contracts.Taxonomy;

namespace UiPath.DocumentProcessing.Contracts.Results
{
    public static class ResultsExtensions
    {
        /// <summary>
        /// A deep copy (through the JSON form), so changing it leaves the original as it was.
        /// </summary>
        public static ResultsDataPoint Clone(this ResultsDataPoint dataPoint) => DeepCopy(dataPoint);

        public static ExtractionResult Clone(this ExtractionResult result) => DeepCopy(result);

        /// <summary>
        /// The classification as extraction results with no fields: the document, its bounds and its
        /// document type (with the type's name, group and category from the taxonomy, when it has the
        /// type), so that it can be handed where validated extraction results are expected.
        /// </summary>
        public static ExtractionResult AsExtractionResult(this ClassificationResult classification, DocumentTaxonomy taxonomy)
        {
            if (classification == null)
            {
                throw new ArgumentNullException(nameof(classification));
            }

            var documentType = taxonomy?.DocumentTypes?.FirstOrDefault(t =>
                string.Equals(t.DocumentTypeId, classification.DocumentTypeId, StringComparison.OrdinalIgnoreCase));
            return new ExtractionResult
            {
                DocumentId = classification.DocumentId,
                ResultsDocument = new ResultsDocument
                {
                    Bounds = classification.DocumentBounds,
                    DocumentTypeId = classification.DocumentTypeId,
                    DocumentTypeName = documentType?.Name,
                    DocumentGroup = documentType?.Group,
                    DocumentCategory = documentType?.Category,
                    DocumentTypeSource = ResultsDataSource.Automatic,
                    DocumentTypeField = new ResultsValue(classification.DocumentTypeId, classification.DocumentTypeId, new ResultsDataPoint[0],
                        classification.Reference, new ResultsDerivedField[0], classification.Confidence, classification.OcrConfidence, false),
                    Fields = new ResultsDataPoint[0]
                }
            };
        }

        /// <summary>
        /// The results as tables: "Simple Fields" has one row with a column per field that is not a
        /// table (its values joined by ", "), and each table field (its first value) becomes a table
        /// of its own, named after the field, with a column per cell id and a row per body row. With
        /// confidences, every simple field column is followed by a "&lt;field&gt; Confidence" column
        /// (the lowest confidence of its values).
        /// </summary>
        public static DataSet AsDataSet(this ExtractionResult result, bool includeConfidence)
        {
            var dataSet = new DataSet();
            var fields = result?.ResultsDocument?.Fields ?? new ResultsDataPoint[0];

            var simple = new DataTable("Simple Fields");
            var row = simple.NewRow();
            foreach (var field in fields.Where(f => f.FieldType != FieldType.Table))
            {
                var name = UniqueColumnName(simple, field.FieldName ?? field.FieldId);
                simple.Columns.Add(name);
                var values = field.Values ?? new ResultsValue[0];
                row[name] = string.Join(", ", values.Select(v => v.Value));
                if (includeConfidence)
                {
                    var confidenceName = UniqueColumnName(simple, name + " Confidence");
                    simple.Columns.Add(confidenceName, typeof(float));
                    row[confidenceName] = values.Length == 0 ? DBNull.Value : values.Min(v => v.Confidence);
                }
            }
            simple.Rows.Add(row);
            dataSet.Tables.Add(simple);

            foreach (var field in fields.Where(f => f.FieldType == FieldType.Table && f.Values?.Length > 0))
            {
                var table = new DataTable(UniqueTableName(dataSet, field.FieldName ?? field.FieldId));
                foreach (var cells in result.GetTableFieldValue(field.FieldId, 0))
                {
                    foreach (var cell in cells.Where(c => !table.Columns.Contains(c.ColumnId)))
                    {
                        table.Columns.Add(cell.ColumnId);
                    }

                    var tableRow = table.NewRow();
                    foreach (var cell in cells)
                    {
                        tableRow[cell.ColumnId] = cell.Value;
                    }
                    table.Rows.Add(tableRow);
                }
                dataSet.Tables.Add(table);
            }

            return dataSet;
        }

        private static string UniqueColumnName(DataTable table, string name)
        {
            var unique = name;
            for (var i = 2; table.Columns.Contains(unique); i++)
            {
                unique = $"{name} {i}";
            }
            return unique;
        }

        private static string UniqueTableName(DataSet dataSet, string name)
        {
            var unique = name;
            for (var i = 2; dataSet.Tables.Contains(unique); i++)
            {
                unique = $"{name} {i}";
            }
            return unique;
        }

        private static T DeepCopy<T>(T value) =>
            value == null ? default(T) : JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(value));
    }
}
