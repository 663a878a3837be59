/*
 * Sits between the validation station and the content store. It loads stored extraction results
 * and maps them to the logical-document model, converts validated and automatic results handed
 * back by the client, and merges submitted edits with the stored results before saving them. It
 * also stores exception reports and runs business rules. ProcessExtractedData and
 * SubmitExtractedData both go through DataProviderHelper.MapExtractedData, which merges new data
 * into older data under the taxonomy, and both map the merged data back with
 * LogicalDocumentMapper. Both submit methods trace any exception and return a failed result with a
 * localized message instead of throwing.
 */
namespace UiPath.TorvaVio.ValidationStation.Providers
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Threading.Tasks;

    using UiPath.DocumentProcessing.Contracts.BusinessRules;
    using UiPath.DocumentProcessing.Contracts.Results;
    using UiPath.DocumentProcessing.Contracts.Taxonomy;

    using UiPath.DocumentUnderstanding.Contracts;
    using UiPath.DocumentUnderstanding.Contracts.Exception;
    using UiPath.DocumentUnderstanding.Contracts.Results;

    using UiPath.TorvaVio.Data;
    using UiPath.TorvaVio.Data.Contracts;
    using UiPath.TorvaVio.Data.Extraction;

    using UiPath.TorvaVio.BusinessRules.Data;
    using UiPath.TorvaVio.BusinessRules.Rules;

    using UiPath.TorvaVio.Utils;
    using UiPath.TorvaVio.ValidationStation.Properties;


    internal class DataProvider : IDataProvider, IExceptionHandler
    {
        /// <summary>
        /// Supplies previously stored results and receives both merged results and exception
        /// reports.
        /// </summary>
        private readonly IContentProvider _store;

        private readonly ITaxonomyProvider _taxonomyProvider;

        public DataProvider(IContentProvider store, ITaxonomyProvider taxonomyProvider)
        {
            Check.NotNull(store, nameof(store));
            Check.NotNull(taxonomyProvider, nameof(taxonomyProvider));

            _store = store;
            _taxonomyProvider = taxonomyProvider;
        }

        /// <summary>
        /// Returns null when the store has no results for the context, so callers must handle a
        /// missing document rather than an empty one.
        /// </summary>
        public async Task<ExtractionResult> GetExtractedData(OperationContext context)
        {
            var result = await _store.GetResults(context).ConfigureAwait(false);

            if (result == null)
            {
                return null;
            }

            return LogicalDocumentMapper.Map(result);
        }

        /// <summary>
        /// Each conversion goes through TryConvert, which traces and swallows mapper exceptions. A
        /// null input, a failed conversion or a conversion that yields null all end in a completed
        /// task with a null result, so the caller cannot tell which step failed. Because of
        /// short-circuiting, the taxonomy is converted first and the result sets are only converted
        /// if it succeeds.
        /// </summary>
        public Task<ExtractionResult> ProcessExtractedData(ValidatedExtractedData results)
        {
            if (results == null
                || !DataProviderHelper.TryConvert(results.Taxonomy, UiPath.TorvaVio.Data.Taxonomy.TaxonomyContractMapper.Map, out var taxonomy)
                || taxonomy == null || !DataProviderHelper.TryConvert(
                    results.ValidatedExtractedResults,
                    ResultsMapper.Map,
                    out var validatedResults)
                || validatedResults == null
                || !DataProviderHelper.TryConvert(
                    results.AutomaticExtractedResults,
                    ResultsMapper.Map,
                    out var automaticResults) || automaticResults == null)
            {
                return Task.FromResult<ExtractionResult>(null);
            }

            // The validated results play the role of the new data and the automatic results the
            // role of the old data in the merge.
            var updatedResult = DataProviderHelper.MapExtractedData(taxonomy, validatedResults, automaticResults);

            return Task.FromResult(LogicalDocumentMapper.Map(updatedResult));
        }

        /// <summary>
        /// The helper returns null when the stored result or taxonomy is missing or the model
        /// cannot be converted; that case and any thrown exception both produce the same failure
        /// message. The returned model is mapped from the merged data, not from the submitted
        /// model.
        /// </summary>
        public virtual async Task<SubmitOperationResult<ExtractionResult>> SubmitExtractedData(
            OperationContext context,
            ExtractionResult model)
        {
            try
            {
                var updatedResult = await DataProviderHelper.MapExtractedData(
                                        context,
                                        model,
                                        _store,
                                        _taxonomyProvider)
                                        .ConfigureAwait(false);

                if (updatedResult == null)
                {
                    return SubmitOperationResult<ExtractionResult>.Fail(
                        UiPath_TorvaVio_ValidationStation.FieldExtraction_ThereWasAnErrorSubmittingTheExtractedData);
                }

                // Storing happens inside the try block, so a store failure is also reported as a
                // failed submit rather than thrown.
                await _store.StoreResults(updatedResult, context).ConfigureAwait(false);

                return SubmitOperationResult<ExtractionResult>.Success(LogicalDocumentMapper.Map(updatedResult));
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                return SubmitOperationResult<ExtractionResult>.Fail(
                    UiPath_TorvaVio_ValidationStation.FieldExtraction_ThereWasAnErrorSubmittingTheExtractedData);
            }
        }

        /// <summary>
        /// On success the same report instance is returned; any exception from the store is traced
        /// and turned into a failure result.
        /// </summary>
        public virtual async Task<SubmitOperationResult<ExceptionReport>> SubmitExceptionReport(
            OperationContext context,
            ExceptionReport exceptionReport)
        {
            try
            {
                await _store.StoreExceptionReport(exceptionReport, context).ConfigureAwait(false);
                return SubmitOperationResult<ExceptionReport>.Success(exceptionReport);
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
                return SubmitOperationResult<ExceptionReport>.Fail(
                    UiPath_TorvaVio_ValidationStation.Document_ExceptionReportSaveFailedMessage);
            }
        }

        /// <summary>
        /// Runs synchronously and wraps the outcome in a completed task. The rule executor is built
        /// from the taxonomy fields of the result document's type, while the data context gives
        /// rules access to both the taxonomy and the extraction result.
        /// </summary>
        public virtual Task<IEnumerable<RuleSetResult>> EvaluateBusinessRules(
            ExtractionResult extractionResults,
            DocumentTaxonomy taxonomy)
        {
            var fields = taxonomy.GetFields(
                extractionResults.ResultsDocument.DocumentTypeId);

            var dataContext = new ExtractionResultDataContext(taxonomy, extractionResults);

            var results = new RulesExecutor(fields).Evaluate(dataContext);

            return Task.FromResult<IEnumerable<RuleSetResult>>(results);
        }
    }
}
