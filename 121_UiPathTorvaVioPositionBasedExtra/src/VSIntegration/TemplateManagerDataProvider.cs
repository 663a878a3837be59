/*
 * Checks template data before letting the base data provider submit it. Submitting loads the
 * tokenized document, maps the incoming model to extracted data, and runs the output validator on
 * both; only when all of these succeed does the base submission run. Failures come back as a
 * failed result carrying a localized message, and a mapping exception is traced and turned into
 * the same generic failure.
 */
using System.Diagnostics;
using System.Threading.Tasks;
using UiPath.DocumentProcessing.Contracts.Results;
using UiPath.DocumentUnderstanding.Contracts;
using UiPath.TorvaVio.Data;
using UiPath.TorvaVio.Data.Contracts;
using UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.VSIntegration.Mappers;
using UiPath.TorvaVio.Utils;
using UiPath.TorvaVio.ValidationStation.Providers;
using UiPath.TorvaVio.ValidationStation.ResultsUpdate;
using VSResources = UiPath.TorvaVio.ValidationStation.Properties.UiPath_TorvaVio_ValidationStation;

namespace UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.VSIntegration
{
    internal class TemplateManagerDataProvider : DataProvider
    {
        private readonly IContentProvider _store;
        private readonly ITaxonomyProvider _taxonomyProvider;

        public TemplateManagerDataProvider(IContentProvider store, ITaxonomyProvider taxonomyProvider)
            : base(store, taxonomyProvider)
        {
            Check.NotNull(store, nameof(store));
            _store = store;
            _taxonomyProvider = taxonomyProvider;
        }

        public override async Task<SubmitOperationResult<ExtractionResult>> SubmitExtractedData(OperationContext context, ExtractionResult model)
        {
            try
            {
                // The tokenized document is needed so the validator can compare token page indices
                // with the real pages.
                var tokenizedDocument = await _store.GetDom(context).ConfigureAwait(false);
                var data = await DataProviderHelper.MapExtractedData(context, model, _store, _taxonomyProvider).ConfigureAwait(false);
                if (data == null)
                {
                    // A null mapping result gives the generic submission error instead of a
                    // validation message.
                    return SubmitOperationResult<ExtractionResult>.Fail(VSResources.FieldExtraction_ThereWasAnErrorSubmittingTheExtractedData);
                }

                string localizedErrorMessage;
                if (!VSOutputValidator.IsExtractedDataValid(data, tokenizedDocument, out localizedErrorMessage))
                {
                    return SubmitOperationResult<ExtractionResult>.Fail(localizedErrorMessage);
                }

                // The base receives the original model, not the mapped data that was validated.
                return await base.SubmitExtractedData(context, model).ConfigureAwait(false);
            }
            catch (MapperException e)
            {
                // Only MapperException is caught here; any other exception reaches the caller.
                Trace.TraceError(e.Message);
                return SubmitOperationResult<ExtractionResult>.Fail(VSResources.FieldExtraction_ThereWasAnErrorSubmittingTheExtractedData);
            }
        }
    }
}
