/*
 * Holds the merge logic shared by DataProvider. It loads the stored result and the taxonomy,
 * converts the submitted model, then cleans both sides and combines them through ResultsUpdater.
 * Before merging, single-value fields in the old result that still hold several candidate values
 * have those values reordered by descending confidence. TryConvert wraps mapper calls so that
 * failures are traced and reported as false instead of thrown.
 */
namespace UiPath.TorvaVio.ValidationStation.Providers
{
    using System;
    using System.Collections.Immutable;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading.Tasks;

    using UiPath.DocumentProcessing.Contracts.Results;
    using UiPath.TorvaVio.Data;
    using UiPath.TorvaVio.Data.Contracts;
    using UiPath.TorvaVio.Data.Extraction;
    using UiPath.TorvaVio.Data.Taxonomy;

    internal static class DataProviderHelper
    {
        public static async Task<ExtractedData> MapExtractedData(
            OperationContext context,
            ExtractionResult result,
            IContentProvider store,
            ITaxonomyProvider taxonomyProvider)
        {
            // Both lookups run before any check, so the store and the taxonomy provider are called
            // even when the model later fails to convert.
            var oldResult = await store.GetResults(context).ConfigureAwait(false);
            var taxonomy = await taxonomyProvider.GetDocumentTaxonomy(context).ConfigureAwait(false);

            if (oldResult == null || taxonomy == null || !TryConvert(result, ResultsMapper.Map, out var newResult))
            {
                return null;
            }

            return MapExtractedData(taxonomy, newResult, oldResult);
        }

        /// <summary>
        /// A field not found in the taxonomy counts as multi-value and so never has suggestions;
        /// field ids are matched ignoring case. Example: a single-value field with two values of
        /// confidence 0.4 and 0.9 returns true and is later reordered to 0.9, 0.4.
        /// </summary>
        private static bool DataPointHasSuggestions(DataPoint dataPoint, ImmutableArray<Field> taxonomyFields)
        {
            var field = taxonomyFields.FirstOrDefault(f => string.Equals(f.FieldId, dataPoint.FieldId, StringComparison.OrdinalIgnoreCase));
            var isMultiValue = field?.IsMultiValue ?? true;

            return dataPoint.Values.Length > 1 && !isMultiValue;
        }

        /// <summary>
        /// The new data is cleaned with true and the old data with false before the updater
        /// compares them. The document type found here is dereferenced directly, so the old
        /// document's type id must exist in the taxonomy.
        /// </summary>
        public static ExtractedData MapExtractedData(DocumentTaxonomy taxonomy, ExtractedData extractedData, ExtractedData oldResult)
        {
            if (oldResult.LogicalDocument != null)
            {
                var documentType = taxonomy.FindDocumentType(oldResult.LogicalDocument.DocumentTypeId);
                // Sorting puts the most confident candidate first in the old data, which is the
                // value ResultsUpdater reads as the old first value when deciding whether the user
                // picked a suggestion.
                oldResult = SortSuggestionsByConfidence(oldResult, documentType.Fields);
            }

            var newResults = ResultsUpdate.ManualResultsCleaner.Clean(extractedData, true);
            var oldResults = ResultsUpdate.ManualResultsCleaner.Clean(oldResult, false);

            return ResultsUpdate.ResultsUpdater.UpdateResults(newResults, oldResults, taxonomy);
        }

        private static ExtractedData SortSuggestionsByConfidence(ExtractedData oldResult, ImmutableArray<Field> taxonomyDocTypeFields)
        {
            var oldLogicalDocument = oldResult.LogicalDocument;

            // Only top-level fields are examined; the components inside values keep their order.
            var updatedFields = oldLogicalDocument.Fields.Select(
                                                      field => DataPointHasSuggestions(field, taxonomyDocTypeFields)
                                                                   ? SortSuggestions(field)
                                                                   : field)
                                                  .ToImmutableArray();

            var updatedLogicalDocument = oldLogicalDocument.WithDataPoints(updatedFields);

            return oldResult.WithLogicalDocument(updatedLogicalDocument);
        }

        private static DataPoint SortSuggestions(DataPoint dataPoint)
        {
            // OrderByDescending is a stable sort, so values with equal confidence keep their
            // original relative order.
            return dataPoint.WithValues(dataPoint.Values.OrderByDescending(v => v.Confidence).ToImmutableArray());
        }


        /// <summary>
        /// Catches every exception from the converter, traces it and returns false with the default
        /// result. A converter that returns null still counts as success, so callers check the
        /// result for null separately.
        /// </summary>
        public static bool TryConvert<T, TResult>(T model, Func<T, TResult> converter, out TResult result) where T: class
        {
            try
            {
                result = converter(model);
                return true;
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                result = default(TResult);
                return false;
            }
        }
    }
}
