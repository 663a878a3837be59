/*
 * Filters and renames extracted data points by an extractor's taxonomy field mappings, recursing
 * into the components of each value. FilterByTaxonomyConfiguration validates its inputs, looks up
 * the mapping for the extractor and original document type, and passes that mapping's field
 * mappings to ProcessDataPoints. ProcessDataPoints sends each point through ProcessDataPoint,
 * which drops or renames the point and rebuilds its values through ProcessResultsValue.
 * ProcessResultsValue runs ProcessDataPoints again on the value's components, so nested fields are
 * filtered at every depth. Points that are dropped come back as null and are left out of the
 * returned array.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.DocumentProcessing.Contracts.Results;
using UiPath.DocumentProcessing.Contracts.Taxonomy;
using UiPath.IntelligentOCR.Activities.DataExtraction.TaxonomyMappings;
using UiPath.TorvaVio.Utils;

namespace UiPath.IntelligentOCR.Activities.Training.Filtering
{
    internal static class DataPointsFilter
    {
        public static ResultsDataPoint[] FilterByTaxonomyConfiguration(
            string extractorId,
            string originalDocumentTypeId,
            ResultsDataPoint[] resultsDataPoints,
            ExtractorTaxonomyConfiguration taxonomyConfiguration)
        {
            Check.NotEmpty(extractorId, nameof(extractorId));
            Check.NotEmpty(originalDocumentTypeId, nameof(originalDocumentTypeId));
            Check.NotEmpty(resultsDataPoints, nameof(resultsDataPoints));
            Check.NotNull(taxonomyConfiguration, nameof(taxonomyConfiguration));

            var documentTypeMapping = taxonomyConfiguration.GetDocumentTypeMappingOrDefault(extractorId, originalDocumentTypeId);
            return ProcessDataPoints(resultsDataPoints, documentTypeMapping.FieldMappings);
        }

        private static ResultsDataPoint[] ProcessDataPoints(
            ResultsDataPoint[] resultsDataPoints,
            IDictionary<string, ExtractorTaxonomyFieldMapping> fieldMappings)
        {
            var processedDataPoints = new List<ResultsDataPoint>();
            foreach (var resultsDataPoint in resultsDataPoints)
            {
                var processedDataPoint = ProcessDataPoint(resultsDataPoint, fieldMappings);
                if (processedDataPoint != null)
                {
                    processedDataPoints.Add(processedDataPoint);
                }
            }

            return processedDataPoints.ToArray();
        }

        private static ResultsDataPoint ProcessDataPoint(
            ResultsDataPoint resultsDataPoint,
            IDictionary<string, ExtractorTaxonomyFieldMapping> fieldMappings)
        {
            // The new id and the filtered values go onto the clone, but the values are read from
            // the original point.
            var processedDataPoint = resultsDataPoint.Clone();
            // This stays false for fields that have no mapping entry. Such a point survives only
            // if at least one of its values survives.
            var dataPointIsMapped = false;
            if (fieldMappings.TryGetValue(resultsDataPoint.FieldId, out var fieldMapping))
            {
                dataPointIsMapped = fieldMapping.ShouldExtract;
                // A non-table field with ShouldExtract false is dropped at once. A table field
                // with ShouldExtract false is still walked, because its cell components may be
                // mapped, and it is kept only if some value remains.
                if (!dataPointIsMapped && !DataPointIsTable(resultsDataPoint))
                {
                    return null;
                }

                // The point is renamed to the normalized extractor taxonomy id when the mapping
                // gives one; otherwise it keeps its own id.
                processedDataPoint.FieldId = !string.IsNullOrEmpty(fieldMapping.ExtractorTaxonomyFieldId)
                    ? ExtractorTaxonomyConfiguration.NormalizeId(fieldMapping.ExtractorTaxonomyFieldId)
                    : processedDataPoint.FieldId;
            }


            var processedResultsValues = new List<ResultsValue>();
            // Null Values are treated as empty. For an unmapped point this leads to removal at the
            // check below.
            foreach (var resultsValue in resultsDataPoint.Values ?? new ResultsValue[0])
            {
                var processedValue = ProcessResultsValue(resultsValue, fieldMappings);
                if (processedValue != null)
                {
                    processedResultsValues.Add(processedValue);
                }
            }

            processedDataPoint.Values = processedResultsValues.ToArray();
            // For example, an unmapped table whose three row values all lost every cell returns
            // null, while a point with ShouldExtract true is kept even with zero values.
            if (!dataPointIsMapped && !processedDataPoint.Values.Any())
            {
                return null;
            }

            return processedDataPoint;
        }

        private static ResultsValue ProcessResultsValue(
            ResultsValue resultsValue,
            IDictionary<string, ExtractorTaxonomyFieldMapping> fieldMappings)
        {
            // A value that had no components to begin with is always kept. Only a value whose
            // components were all filtered out is dropped.
            var hadComponents = resultsValue.Components.Any();
            // This calls the private ProcessDataPoints directly, so an empty component array skips
            // the Check.NotEmpty validation of the public entry point. The value's Components are
            // replaced in place.
            resultsValue.Components = ProcessDataPoints(resultsValue.Components, fieldMappings);
            return hadComponents && !resultsValue.Components.Any() ? null : resultsValue;
        }
       
        private static bool DataPointIsTable(ResultsDataPoint resultsDataPoint) => resultsDataPoint.FieldType == FieldType.Table;
    }
}
