/*
 * Opens the validation station for one document and returns the edited extraction. Show maps the
 * incoming ExtractionResult to ExtractedData. It builds in-memory content and taxonomy providers
 * and shares them with the document info, data and customization providers. After caching the
 * theme, it starts the service against the owner window handle. If Start succeeds, the service's
 * result is mapped back to an ExtractionResult; otherwise Show returns null.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using UiPath.DocumentProcessing.Contracts.Classification;
using UiPath.DocumentProcessing.Contracts.Results;
using UiPath.TorvaVio.Data;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.Data.Extraction;
using UiPath.TorvaVio.Data.Providers;
using UiPath.TorvaVio.Data.Providers.Memory;
using UiPath.TorvaVio.Data.Taxonomy;
using UiPath.TorvaVio.Localization;
using UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.VSIntegration;
using UiPath.TorvaVio.ValidationStation.Host.Local;
using UiPath.TorvaVio.ValidationStation.Host.Local.Providers;
using UiPath.TorvaVio.ValidationStation.Providers;
using UiPath.TorvaVio.Utils;
using UiPath.TorvaVio.WPF.Theme;

namespace UiPath.TorvaVio.PositionBasedExtraction.TemplateManager
{
    internal static class CustomizedValidationStationPresenter
    {
        public static async Task<ExtractionResult> Show(IntPtr ownerWindowHandle, 
            string formName,
            Content content,
            string rawText, 
            TokenizedDocument dom, 
            DocumentTaxonomy taxonomy, 
            ExtractionResult extractionResults, 
            ApplicationTheme theme)
        {
            var extractionData = ResultsMapper.Map(extractionResults);

            // The mapped ExtractedData is passed on, not the original ExtractionResult, so the
            // argument checks below apply to the mapped value.
            var validationStationService = await CreateValidationStationService(formName, content, taxonomy, extractionData, dom, rawText, theme);

            var result = validationStationService.Start(WindowState.Normal, ownerWindowHandle);

            // Callers must handle a null return whenever Start reports false; GetResult is awaited
            // only on success.
            return result ? LogicalDocumentMapper.Map(await validationStationService.GetResult()) : null;
        }


        private static Task<ValidationStationService> CreateValidationStationService(
            string formName,
            Content content,
            DocumentTaxonomy taxonomy,
            ExtractedData extractionResults,
            TokenizedDocument dom,
            string rawText,
            ApplicationTheme theme)
        {
            // All arguments are validated before any provider is constructed or the theme is
            // cached.
            Check.NotEmpty(formName, nameof(formName));
            Check.NotNull(content, nameof(content));
            Check.NotNull(taxonomy, nameof(taxonomy));
            Check.NotNull(extractionResults, nameof(extractionResults));
            Check.NotNull(dom, nameof(dom));
            Check.NotNull(rawText, nameof(rawText));

            ITranslationService translationService = new TemplateManagerTranslationService();

            // There is no classifier result here; the cast on null selects the constructor
            // overload that takes a ClassifierResult.
            var contentProvider = new MemoryContentProvider(content, extractionResults, (ClassifierResult)null, dom, rawText);

            var taxonomyProvider = new MemoryTaxonomyProvider(taxonomy);

            // The same content and taxonomy provider instances feed this provider and the two
            // below, so all of them read one document and one taxonomy.
            var documentInfoProvider = new DocumentInfoProvider(contentProvider, taxonomyProvider);

            IDataProvider dataProvider = new TemplateManagerDataProvider(contentProvider, taxonomyProvider);

            ICustomizationsProvider customizationProvider = new TemplateManagerCustomizationsProvider(contentProvider, taxonomyProvider);

            ITelemetryProvider telemetryProvider = new TelemetryProvider();

            // The theme is cached before the service is created and its content prepared.
            ApplicationThemeService.CacheStudioTheme(theme);

            // The task is returned without awaiting; Show awaits it before calling Start.
            return ValidationStationPresenter.CreateServiceAndPrepareContent(formName, content, translationService, contentProvider, documentInfoProvider, dataProvider, customizationProvider, telemetryProvider);
        }
    }
}
