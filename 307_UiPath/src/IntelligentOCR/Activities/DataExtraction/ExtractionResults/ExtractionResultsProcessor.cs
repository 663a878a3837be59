/*
 * Post-processes extraction results for one document. Each extractor's data points can be checked
 * for duplicate or mismatched field ids, stripped of missing or low-confidence points, and have
 * their extractor field ids mapped back to taxonomy ids, including the cells of table headers and
 * bodies. The per-extractor arrays are then merged in priority order into one data point per
 * taxonomy field, with blanks and table cells filled in and per-extractor metrics counted. Derived
 * parts are added last, because that step looks up each point's taxonomy field by id. The class is
 * static and keeps no state; it works by mutating the data points passed in.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.DocumentProcessing.Contracts.Results;
using UiPath.DocumentProcessing.Contracts.Taxonomy;
using UiPath.IntelligentOCR.Activities.DataExtraction.Metrics;
using UiPath.IntelligentOCR.Activities.DataExtraction.TaxonomyMappings;
using UiPath.IntelligentOCR.Activities.Properties;
using UiPath.TorvaVio.Data.Utils;
using UiPath.TorvaVio.Telemetry.Events;
using UiPath.TorvaVio.Utils;
using UiPath.TorvaVio.Utils.Collections;
using UiPath.TorvaVio.ValidationStation.ValueParsing;
using UiPath.TorvaVio.ValidationStation.ValueParsing.AddressParser;
using UiPath.TorvaVio.ValidationStation.ValueParsing.NumberParser;

namespace UiPath.IntelligentOCR.Activities.DataExtraction.ExtractionResults
{
    internal static class ExtractionResultsProcessor
    {
        public static bool ValidateResults(string extractorId, Field[] requestedFields, IEnumerable<ResultsDataPoint> extractorResult, out string errorMessage)
        {
            // Duplicates are found case-insensitively, so "Total" and "total" count as the same
            // field. This check runs first, so a result with duplicates reports only the
            // duplicates and never reaches the field comparison.
            IEnumerable<string> duplicateFieldIds = extractorResult.Select(f => f.FieldId).GetStringDuplicates(StringComparer.OrdinalIgnoreCase);
            if (duplicateFieldIds.Any())
            {
                string duplicateFieldIdsDescription = string.Join(", ", duplicateFieldIds);

                errorMessage = string.Format(UiPath_IntelligentOCR_Activities.ExtractorDuplicateFieldsError, extractorId, duplicateFieldIdsDescription);
                return false;
            }

            // Compares the requested field ids with the returned ids through GetStringDiff. Any
            // non-empty string it returns fails validation and is placed in the error message.
            string missingFields = requestedFields.GetStringDiff(f => f.FieldId, extractorResult, r => r.FieldId);
            if (!string.IsNullOrEmpty(missingFields))
            {
                errorMessage = string.Format(UiPath_IntelligentOCR_Activities.ExtractorTooManyFieldsError, missingFields, extractorId);
                return false;
            }

            errorMessage = string.Empty;
            return true;
        }

        public static void RestoreIdMappingsAndRemoveLowConfidenceResults(
            LinkedList<ResultsDataPoint> extractorResult,
            string extractorId,
            string originalDocumentTypeId,
            ExtractorTaxonomyConfiguration taxonomyConfiguration,
            Field[] fields)
        {
            Check.NotNull(extractorResult, nameof(extractorResult));
            Check.NotEmpty(extractorId, nameof(extractorId));
            Check.NotEmpty(originalDocumentTypeId, nameof(originalDocumentTypeId));
            Check.NotNull(taxonomyConfiguration, nameof(taxonomyConfiguration));

            // The extractor's normalized minimum confidence acts as the cut-off for every point
            // this extractor returned.
            float minExtractorConfidence = taxonomyConfiguration.GetConfidenceNormalized(extractorId);

            // Filtering runs before mapping, so discarded points are never looked up in the
            // taxonomy and cannot trigger the unknown-field exception in GetTaxonomyField.
            RemoveLowConfidenceResults(extractorResult, minExtractorConfidence);
            RestoreIdMappings(extractorResult, extractorId, originalDocumentTypeId, taxonomyConfiguration, fields);
        }

        internal static void RestoreIdMappings(
            IEnumerable<ResultsDataPoint> extractorResult,
            string extractorId,
            string originalDocumentTypeId,
            ExtractorTaxonomyConfiguration config,
            Field[] fields)
        {
            Check.NotNull(extractorId, nameof(extractorId));
            Check.NotNull(originalDocumentTypeId, nameof(originalDocumentTypeId));
            Check.NotNull(config, nameof(config));

            // Recursive calls pass Values?.SelectMany(...), which is null when a point has no
            // values. Treating null as empty ends the recursion quietly in that case.
            extractorResult = extractorResult ?? Enumerable.Empty<ResultsDataPoint>();

            // Mappings are built for the current level's fields only. Nested calls pass the
            // component fields, so column or sub-field ids resolve against their own mappings.
            var fieldMappings = GetFieldMappings(extractorId, originalDocumentTypeId, config, fields);

            foreach (ResultsDataPoint dataPoint in extractorResult)
            {
                Field taxonomyField = GetTaxonomyField(fieldMappings, fields, dataPoint);
                if (taxonomyField.Type == FieldType.Table)
                {
                    // Table points carry a header child and a body child. Each one is renamed to
                    // the taxonomy table id combined with "Header" or "Body". The cells of every
                    // row are then mapped against the table's column fields.
                    ResultsDataPoint tableHeader = TableResultDataPointParser.GetTableHeader(dataPoint);
                    ResultsDataPoint tableBody = TableResultDataPointParser.GetTableBody(dataPoint);
                    if (tableHeader != null && tableBody != null)
                    {
                        tableHeader.FieldId = TaxonomyIdBuilder.MakeFieldId(taxonomyField.FieldId, "Header");
                        tableBody.FieldId = TaxonomyIdBuilder.MakeFieldId(taxonomyField.FieldId, "Body");
                        RestoreIdMappings(tableHeader.Values?.SelectMany(v => v.Components ?? Enumerable.Empty<ResultsDataPoint>()), extractorId,
                            originalDocumentTypeId, config, taxonomyField.Components);
                        RestoreIdMappings(tableBody.Values?.SelectMany(v => v.Components ?? Enumerable.Empty<ResultsDataPoint>()), extractorId,
                            originalDocumentTypeId, config, taxonomyField.Components);
                    }
                }
                else
                {
                    // Non-table fields may have components, such as sub-fields. These are mapped
                    // recursively against the taxonomy field's components.
                    RestoreIdMappings(dataPoint.Values?.SelectMany(v => v.Components ?? Enumerable.Empty<ResultsDataPoint>()), extractorId, originalDocumentTypeId, config, taxonomyField.Components);
                }
            }
        }

        private static ExtractorTaxonomyFieldMapping[] GetFieldMappings(string extractorId, string originalDocumentTypeId,
            ExtractorTaxonomyConfiguration config, Field[] fields)
        {
            ExtractorDocumentTypeMapping documentTypeMapping = config.GetDocumentTypeMappingOrDefault(extractorId, originalDocumentTypeId);
            // With no document type mapping, or no fields, the result is empty and data point ids
            // are used unchanged.
            if (documentTypeMapping?.FieldMappings == null || fields == null)
            {
                return new ExtractorTaxonomyFieldMapping[0];
            }

            // Looks up a mapping for each taxonomy field id. Fields without a mapping are dropped,
            // so the array holds one entry per mapped field.
            return fields.Select(f =>
            {
                documentTypeMapping.FieldMappings.TryGetValue(f.FieldId, out var mapping);
                return mapping;
            }).Where(m => m != null).ToArray();
        }

        private static Field GetTaxonomyField(ExtractorTaxonomyFieldMapping[] fieldMappings, Field[] taxonomyFields, ResultsDataPoint dataPoint)
        {
            // The mapping lookup uses the denormalized id and ignores case. When no mapping
            // matches, the original id is kept and must equal a taxonomy id exactly.
            string normalizedId = ExtractorTaxonomyConfiguration.DenormalizeId(dataPoint.FieldId);
            ExtractorTaxonomyFieldMapping fieldMapping = fieldMappings.FirstOrDefault(v => normalizedId.Equals(v.ExtractorTaxonomyFieldId, StringComparison.OrdinalIgnoreCase));
            if (fieldMapping != null)
            {
                // Rewrites the data point in place, so callers see taxonomy ids afterwards.
                dataPoint.FieldId = fieldMapping.OriginalTaxonomyFieldId;
            }

            // This match is ordinal and case-sensitive. No match throws InvalidOperationException
            // below, and two taxonomy fields with the same id make SingleOrDefault throw.
            Field taxonomyField = taxonomyFields.SingleOrDefault(f => f.FieldId == dataPoint.FieldId);
            if (taxonomyField == null)
            {
                throw new InvalidOperationException("Field returned by extractor with id " + dataPoint.FieldId
                    + " does not exist in the taxonomy.");
            }

            return taxonomyField;
        }

        internal static void RemoveLowConfidenceResults(LinkedList<ResultsDataPoint> extractorResult, float minimumConfidence)
        {
            // A point is removed when it is missing, has null Values, or has no value at or above
            // the threshold. A null Values yields null, which is != false. Example: with a
            // threshold of 0.5 and values at 0.3 and 0.7, the point is kept, and its 0.3 value
            // stays inside it, because only whole points are removed.
            extractorResult.RemoveWhen(dataPoint => dataPoint.IsMissing || dataPoint.Values?.Where(v => v.Confidence >= minimumConfidence).IsNullOrEmpty() != false);
        }

        /// <summary>
        /// extractedDataPoints holds one array per extractor, and index 0 has the highest priority.
        /// The output has exactly one point per taxonomy field, in taxonomy order. Fields no
        /// extractor found get an empty point with the field's id, name and type.
        /// </summary>
        internal static ResultsDataPoint[] MergeResultsAndFillInBlanks(
            Field[] taxonomyFields,
            ResultsDataPoint[][] extractedDataPoints,
            out PartialScopeMetrics[] extractorMetrics)
        {
            var results = new List<ResultsDataPoint>();
            var partialMetrics = new List<PartialScopeMetrics>();

            foreach (Field field in taxonomyFields)
            {
                ResultsDataPoint dataPoint = FindHighestPriorityDataPoint(extractedDataPoints, field, out PartialScopeMetrics metrics);

                dataPoint = dataPoint ?? new ResultsDataPoint(field.FieldId, field.FieldName, field.Type);
                StandardizeDataPoint(dataPoint, field);

                results.Add(dataPoint);
                // Metrics exist only for fields some extractor supplied. Synthesized blanks count
                // toward no extractor.
                if (metrics != null)
                {
                    partialMetrics.Add(metrics);
                }
            }

            // Passing the extractor count gives every extractor a metrics entry, even one that
            // supplied no winning field.
            extractorMetrics = MergeFieldMetrics(partialMetrics, extractedDataPoints.Length);
            return results.ToArray();
        }

        internal static void ExtractDerivedParts(Document dom, Field[] taxonomyFields, ResultsDataPoint[] points)
        {
            // The document's most common language is passed to the number and date parsers, so
            // locale-dependent values are read consistently.
            string mostCommonLanguage = LanguageDetection.GetMostCommonLanguage(dom);
            ExtractDerivedParts(mostCommonLanguage, taxonomyFields, points);
        }

        private static void ExtractDerivedParts(string mostCommonLanguage, Field[] taxonomyFields, ResultsDataPoint[] points)
        {
            // Returns early on null or empty fields or points. This also ends the recursion for
            // table rows without cells or tables without columns.
            if (taxonomyFields == null || !taxonomyFields.Any() || points == null || !points.Any())
            {
                return;
            }

            foreach (ResultsDataPoint point in points)
            {
                if (point.IsMissing)
                {
                    continue;
                }

                // Matching ignores case. Single throws if no taxonomy field, or more than one, has
                // this id, so ids must already be restored to taxonomy ids.
                Field fieldInfo = taxonomyFields.Single(f => string.Equals(f.FieldId, point.FieldId, StringComparison.OrdinalIgnoreCase));

                if (point.FieldType == FieldType.Table)
                {
                    // Only body rows are parsed, cell by cell, against the column fields. Header
                    // cells hold field names and get no derived parts.
                    ResultsDataPoint tableBody = TableResultDataPointParser.GetTableBody(point);
                    if (tableBody?.Values != null)
                    {
                        foreach (ResultsValue value in tableBody.Values)
                        {
                            ExtractDerivedParts(mostCommonLanguage, fieldInfo.Components, value.Components);
                        }
                    }
                }
                else
                {
                    foreach (ResultsValue value in point.Values)
                    {
                        // Derived fields already present are kept. Only values without any get
                        // parsed.
                        if (value.DerivedFields == null || !value.DerivedFields.Any())
                        {
                            value.DerivedFields = ExtractDerivedParts(fieldInfo, value, mostCommonLanguage);
                        }
                    }
                }
            }
        }

        private static ResultsDerivedField[] ExtractDerivedParts(Field fieldInfo, ResultsValue value, string mostCommonLanguage)
        {
            ImmutableArray<DerivedValue> derivedValues;
            // Only address, person, number and date types have parsers. Number and date parsing
            // depends on the language, and dates also use the field's DeriveFieldsFormat.
            switch (fieldInfo.Type)
            {
                case FieldType.Address:
                    derivedValues = AddressFieldsParser.Parse(value.Value);
                    break;
                case FieldType.Person:
                    derivedValues = NameFieldsParser.Parse(value.Value);
                    break;
                case FieldType.Number:
                    derivedValues = NumberFieldsParser.ParseDerivedFields(value.Value, mostCommonLanguage);
                    break;
                case FieldType.Date:
                    derivedValues = DateFieldsParser.Parse(value.Value, mostCommonLanguage, fieldInfo.DeriveFieldsFormat);
                    break;
                default:
                    // Other types get an empty array. Because it is empty, a later call will try
                    // to parse such a value again.
                    return Array.Empty<ResultsDerivedField>();
            }
            return derivedValues.Select(v => new ResultsDerivedField(v.Name, v.Value)).ToArray();
        }

        private static ResultsDataPoint FindHighestPriorityDataPoint(ResultsDataPoint[][] results, Field field,
            out PartialScopeMetrics metrics)
        {
            Check.NotNull(results, nameof(results));
            Check.NotNull(field, nameof(field));

            // Extractors are tried in index order, and the first non-missing point with a matching
            // id wins, ignoring case. Later extractors are not consulted for that field.
            for (int i = 0; i < results.Length; i++)
            {
                ResultsDataPoint point = results[i].FirstOrDefault(r => !r.IsMissing && string.Equals(r.FieldId, field.FieldId, StringComparison.OrdinalIgnoreCase));
                if (point != null)
                {
                    if (field.Type == FieldType.Table)
                    {
                        //some extractors omit empty cells, so every column is filled in for each row
                        FillMissingCellsInTable(point, field.Components);
                    }
                    // The loop index is recorded so MergeFieldMetrics can credit the winning
                    // extractor.
                    metrics = CreateFieldMetrics(i, field, point);
                    return point;
                }
            }

            metrics = null;
            return null;
        }

        private static PartialScopeMetrics CreateFieldMetrics(int extractorIndex, Field field, ResultsDataPoint extractedDataPoint)
        {
            // A non-table field counts as one simple value for its extractor.
            if (field.Type != FieldType.Table)
            {
                return new PartialScopeMetrics(extractorIndex, simpleValuesCount: 1, tableValuesCount: 0, tableFieldMetrics: null);
            }

            ResultsDataPoint tableHeader = TableResultDataPointParser.GetTableHeader(extractedDataPoint);
            ResultsDataPoint tableBody = TableResultDataPointParser.GetTableBody(extractedDataPoint);

            // Example: a taxonomy table with 3 columns, whose body has 5 rows and whose header has
            // a row, gives column count 3, row count 5 and hasHeader true. Null components or a
            // missing body give 0.
            TableFieldMetrics tableFieldMetrics = new TableFieldMetrics(taxonomyColumnCount: field?.Components?.Length ?? 0,
                extractedRowsCount: tableBody?.Values?.Length ?? 0,
                hasHeader: tableHeader?.Values != null && tableHeader.Values.Any());

            return new PartialScopeMetrics(extractorIndex, simpleValuesCount: 0, tableValuesCount: 1, new List<TableFieldMetrics> { tableFieldMetrics });
        }

        private static void FillMissingCellsInTable(ResultsDataPoint tableDataPoint, Field[] columns)
        {
            // Without column definitions there is nothing to align cells to, so the table is left
            // untouched.
            if (columns == null || !columns.Any())
            {
                return;
            }
            FillMissingCellsInHeader(TableResultDataPointParser.GetTableHeader(tableDataPoint), columns);
            FillMissingCellsInBody(TableResultDataPointParser.GetTableBody(tableDataPoint), columns);
        }

        private static void FillMissingCellsInHeader(ResultsDataPoint headerComponent, Field[] columns)
        {
            if (headerComponent?.Values == null || !headerComponent.Values.Any())
            {
                return;
            }

            // Only the first header row is kept, and any further header rows are discarded. Its
            // cells are rebuilt in column order.
            ResultsValue headerRow = headerComponent.Values.First();
            headerRow.Components = FillMissingCellsInHeaderRow(headerRow.Components, columns).ToArray();
            headerComponent.Values = new[] { headerRow };
        }

        private static void FillMissingCellsInBody(ResultsDataPoint bodyComponent, Field[] columns)
        {
            if (bodyComponent?.Values == null || !bodyComponent.Values.Any())
            {
                return;
            }

            // Each body row is rebuilt independently, so every row ends up with one cell per
            // column.
            foreach (ResultsValue bodyRow in bodyComponent.Values)
            {
                bodyRow.Components = FillMissingCellsInBodyRow(bodyRow.Components, columns).ToArray();
            }
        }

        private static IEnumerable<ResultsDataPoint> FillMissingCellsInHeaderRow(ResultsDataPoint[] cells, Field[] columns)
        {
            foreach (Field field in columns)
            {
                // Cells match columns by exact id. Cells whose id matches no column are dropped,
                // and output order follows the columns. Absent columns get a synthesized header
                // cell.
                ResultsDataPoint point = cells.FirstOrDefault(c => c.FieldId == field.FieldId) ?? CreateEmptyHeaderCell(field);
                StandardizeDataPoint(point, field);
                SetHeaderValue(point, field);
                // The sequence is lazy, so the ToArray call in the caller is what actually runs
                // the standardizing and header-setting steps.
                yield return point;
            }
        }

        private static ResultsDataPoint CreateEmptyHeaderCell(Field field)
        {
            // The synthesized cell carries the column name as its value, with confidence 1.0 and
            // an empty content reference. Its type is later set from the column by
            // StandardizeDataPoint.
            return new ResultsDataPoint(field.FieldId, field.FieldName, FieldType.Text, new[] { new ResultsValue(field.FieldName, new ResultsContentReference(), 1.0f, confidenceNormalized: 1.0f) });
        }

        private static void SetHeaderValue(ResultsDataPoint dataPoint, Field field)
        {
            if (dataPoint?.Values == null || !dataPoint.Values.Any())
            {
                return;
            }

            //For the header component, the value returned by the extractor is ignored, and the field name is set instead
            ResultsValue value = dataPoint.Values.First();
            value.Value = field.FieldName;
            dataPoint.Values = new[] { value };
        }

        private static IEnumerable<ResultsDataPoint> FillMissingCellsInBodyRow(ResultsDataPoint[] cells, Field[] columns)
        {
            foreach (Field field in columns)
            {
                // A missing body cell becomes an empty data point with the column's id, name and
                // type, so every row has the same shape.
                ResultsDataPoint point = cells.FirstOrDefault(c => c.FieldId == field.FieldId) ?? new ResultsDataPoint(field.FieldId, field.FieldName, field.Type);
                StandardizeDataPoint(point, field);
                yield return point;
            }
        }

        private static void StandardizeDataPoint(ResultsDataPoint point, Field field)
        {
            point.FieldName = field.FieldName; //the name that's going to be exposed in Studio
            point.FieldType = field.Type; //the field type needs to be standardized, because it has to match the type of the taxonomy component for the output document
            // DataVersion is reset to 0 for every merged point and table cell.
            point.DataVersion = 0;
            EnsureNotOperatorConfirmed(point);
        }

        private static void EnsureNotOperatorConfirmed(ResultsDataPoint point)
        {
            // The flag is cleared on the point and on each of its values, so no merged result
            // arrives marked as confirmed.
            point.OperatorConfirmed = false; // We don't have a way of knowing if this field was confirmed by an operator from within the Activity
            if (point.Values != null && point.Values.Any())
            {
                foreach (var v in point.Values.Where(v => v.OperatorConfirmed))
                {
                    v.OperatorConfirmed = false;
                }
            }
        }

        private static PartialScopeMetrics[] MergeFieldMetrics(List<PartialScopeMetrics> taxonomyFieldMetricsList, int extractorsCount)
        {
            var fieldsCount = new int[extractorsCount];
            var tableFieldsCount = new int[extractorsCount];
            // Each extractor gets its own list, so table metrics are never shared between indexes.
            var tableFieldsMetrics = Enumerable.Range(0, extractorsCount).Select(index => new List<TableFieldMetrics>()).ToArray();

            foreach (PartialScopeMetrics measurement in taxonomyFieldMetricsList)
            {
                // ExtractorIndex always comes from the loop over the same extractor array whose
                // length sizes these arrays, so it stays in range.
                int extractorIndex = measurement.ExtractorIndex;
                fieldsCount[extractorIndex] += measurement.ExtractedSimpleValuesCount;
                tableFieldsCount[extractorIndex] += measurement.ExtractedTableValuesCount;

                if (measurement.TableFieldMetrics != null)
                {
                    tableFieldsMetrics[extractorIndex].AddRange(measurement.TableFieldMetrics);
                }
            }

            // Example: with 3 extractors, where extractor 0 won two simple fields and extractor 2
            // won one table, the result is index 0 with (2 simple, 0 tables), index 1 with (0, 0,
            // empty list), and index 2 with (0, 1, one table metric).
            var finalMetrics = new PartialScopeMetrics[extractorsCount];
            for (int i = 0; i < extractorsCount; i++)
            {
                var measurementResult = new PartialScopeMetrics(i, fieldsCount[i], tableFieldsCount[i], tableFieldsMetrics[i]);
                finalMetrics[i] = measurementResult;
            }

            return finalMetrics;
        }
    }
}
