/*
 * Declares the extraction data flow: fetch extraction results, turn validated data back into
 * results, submit them, and evaluate business rules against a taxonomy; exception-report
 * submission is inherited from IExceptionHandler.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.DocumentProcessing.Contracts.BusinessRules;
using UiPath.DocumentProcessing.Contracts.Results;
using UiPath.DocumentProcessing.Contracts.Taxonomy;
using UiPath.DocumentUnderstanding.Contracts;
using UiPath.DocumentUnderstanding.Contracts.Results;
using UiPath.TorvaVio.Data;

namespace UiPath.TorvaVio.ValidationStation.Providers
{
    internal interface IDataProvider : IExceptionHandler
    {
        Task<ExtractionResult> GetExtractedData(OperationContext context);
        /// <summary>
        /// Unlike its siblings, this call takes no operation context.
        /// </summary>
        Task<ExtractionResult> ProcessExtractedData(ValidatedExtractedData results);
        Task<SubmitOperationResult<ExtractionResult>> SubmitExtractedData(OperationContext context, ExtractionResult model);

        Task<IEnumerable<RuleSetResult>> EvaluateBusinessRules(ExtractionResult extractionResults, DocumentTaxonomy taxonomy);
    }
}
