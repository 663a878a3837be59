/*
 * Shows the validation window for one document held in memory and turns the user's outcome into a
 * ValidationStationResult. A static constructor locates the bundled web app and sets up CefSharp.
 * Show then builds in-memory providers around the given content, generates an optimized PDF, and
 * opens the window maximized until it closes. A true dialog result yields mapped extraction
 * results. Otherwise the stored exception report becomes either a message in the result or a
 * thrown exception, and telemetry is read in both non-throwing cases.
 */
using CefSharp.Wpf;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using UiPath.DocumentProcessing.Contracts.Classification;
using UiPath.DocumentProcessing.Contracts.Results;
using UiPath.TorvaVio.Data;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.Data.Extraction;
using UiPath.TorvaVio.Data.Taxonomy;
using UiPath.TorvaVio.Host.Local.Infrastructure;
using UiPath.TorvaVio.ValidationStation.Host.Local.Model;
using UiPath.TorvaVio.ValidationStation.Host.Local.Model.Exceptions;
using UiPath.TorvaVio.ValidationStation.Host.Local.Providers;
using UiPath.TorvaVio.Localization;
using UiPath.TorvaVio.PDF.Optimization;
using UiPath.TorvaVio.PDF.Optimization.Processors;
using UiPath.TorvaVio.ValidationStation.Contracts;
using UiPath.TorvaVio.ValidationStation.Integration.TableProcessing;
using UiPath.TorvaVio.ValidationStation.Providers;
using UiPath.TorvaVio.Data.Contracts;
using UiPath.TorvaVio.Data.Providers;
using UiPath.TorvaVio.Data.Providers.Memory;
using UiPath.TorvaVio.Utils;
using System.Threading;
using System.Collections.Generic;

namespace UiPath.TorvaVio.ValidationStation.Host.Local
{
    internal static class ValidationStationPresenter
    {
        /// <summary>
        /// URL prefix handed to the CefSharp settings; ValidationStationService opens its pages
        /// under the matching extractioncms/ path.
        /// </summary>
        private const string ExtractionCmsPrefix = "/extractioncms/";
        private static readonly string s_webAppRootFolder;

        /// <summary>
        /// Runs once, before any member is first used, so CefSharp is set up before a window is
        /// created; the web app folder is looked up beside the ValidationStationService assembly.
        /// </summary>
        static ValidationStationPresenter()
        {
            s_webAppRootFolder = CefSharpPresenterUtils.GetWebAppRootFolder(Path.GetDirectoryName(typeof(ValidationStationService).Assembly.Location), "extractioncms");
            CefSharpPresenterUtils.InitializeCefSharp(CefSharpPresenterUtils.CreateSettings(s_webAppRootFolder, ExtractionCmsPrefix));
        }

        public static async Task<ValidationStationResult> Show(Content content, DocumentTaxonomy taxonomy, ExtractionResult extractionResults, TokenizedDocument dom, string rawText)
        {
            var extractedData = ResultsMapper.Map(extractionResults);
            var service = await CreateValidationStationService(content, taxonomy, extractedData, dom, rawText);

            // Start returns false when the dialog result is false or unset, which sends control to
            // the stored exception report.
            if (!service.Start(WindowState.Maximized))
            {
                var exception = await service.CreateException();

                // The comparison is by exact type, so only a ReportDocumentException itself
                // becomes a message result; the plain Exception for a missing report is thrown.
                if (exception.GetType() == typeof(ReportDocumentException))
                {
                    return new ValidationStationResult(null, exception.Message ?? string.Empty, service.GetTelemetry());
                }

                throw exception;
            }

            // The validated data is mapped back with the extractor payloads taken from the input
            // extraction results.
            return new ValidationStationResult(LogicalDocumentMapper.Map(await service.GetResult(), extractionResults.ExtractorPayloads), null, service.GetTelemetry());
        }

        private static Task<ValidationStationService> CreateValidationStationService(Content content, DocumentTaxonomy taxonomy, ExtractedData extractionResults, TokenizedDocument dom, string rawText)
        {
            Check.NotNull(content, nameof(content));
            Check.NotNull(taxonomy, nameof(taxonomy));
            Check.NotNull(extractionResults, nameof(extractionResults));
            Check.NotNull(dom, nameof(dom));
            Check.NotNull(rawText, nameof(rawText));

            var translationService = new TranslationService();

            // The content and taxonomy providers are shared by the document info, data and
            // customization providers, so all of them work on the same in-memory document; no
            // classifier result is supplied.
            var contentProvider = new MemoryContentProvider(content, extractionResults, (ClassifierResult)null, dom, rawText);
            var taxonomyProvider = new MemoryTaxonomyProvider(taxonomy);
            var documentInfoProvider = new DocumentInfoProvider(contentProvider, taxonomyProvider);
            var dataProvider = new ValidationStation.Providers.DataProvider(contentProvider, taxonomyProvider);
            var customizationsProvider = new ValidationStation.Providers.CustomizationsProvider(taxonomyProvider);
            var telemetryProvider = new TelemetryProvider();
            
            // The content id doubles as the document name shown in the window title.
            return CreateServiceAndPrepareContent(content.ContentId, content, translationService, contentProvider, documentInfoProvider, dataProvider, customizationsProvider, telemetryProvider);
        }

        /// <summary>
        /// Public entry point for callers that bring their own providers; the optimized PDF is
        /// generated before the service is constructed.
        /// </summary>
        public static async Task<ValidationStationService> CreateServiceAndPrepareContent(string documentNameInTitle, Content content, ITranslationService translationService, IContentProvider contentProvider, IDocumentInfoProvider documentInfoProvider, ValidationStation.Providers.IDataProvider dataProvider, ICustomizationsProvider customizationsProvider, ITelemetryProvider telemetryProvider)
        {
            var tableProcessingDispatcher = TableProcessingDispatcherFactory.Create();

            await GenerateOptimizedPdf(content, contentProvider);

            return new ValidationStationService(documentNameInTitle, content.ContentId, contentProvider, tableProcessingDispatcher, translationService, documentInfoProvider, dataProvider, customizationsProvider, telemetryProvider, s_webAppRootFolder);
        }

        private static async Task GenerateOptimizedPdf(Content content, IContentProvider contentProvider)
        {
            var generationProcessors = new List<IProcessor>
            {
                new ImageProcessor(),
                new PdfProcessor()
            };

            // The builder works against the same content provider the service receives afterwards;
            // the processors go in the order image, then PDF.
            var optimizedPdfBuilder = new DefaultOptimizedPdfBuilder(contentProvider, generationProcessors);
            var context = new OperationContext(content.ContentId, CancellationToken.None);
            await optimizedPdfBuilder.GenerateOptimizedPdf(context);
        }
    }
}
