/*
 * Hosts the validation web app for one document in a CefSharp window and connects it to that
 * document's providers. RegisterModules exposes five module objects to page script. Start opens a
 * modal window at the document's extractioncms URL and reports how it closed. Afterwards, callers
 * read the outcome from the providers: GetResult for validated data, CreateException for an
 * exception report, and GetTelemetry for what the page stored. All state is set at construction,
 * and the one document id keys every provider call.
 */
using CefSharp.Wpf;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.DocumentProcessing.Contracts.Taxonomy;
using UiPath.DocumentUnderstanding.Contracts.Exception;
using UiPath.TorvaVio.Data;
using UiPath.TorvaVio.Data.Contracts;
using UiPath.TorvaVio.Data.Extraction;
using UiPath.TorvaVio.Host.Local.Infrastructure;
using UiPath.TorvaVio.ValidationStation.Host.Local.Model.Exceptions;
using UiPath.TorvaVio.ValidationStation.Host.Local.Modules;
using UiPath.TorvaVio.ValidationStation.Host.Local.Properties;
using UiPath.TorvaVio.ValidationStation.Host.Local.Providers;
using UiPath.TorvaVio.Localization;
using UiPath.TorvaVio.ValidationStation.Contracts;
using UiPath.TorvaVio.ValidationStation.DTO.Customization;
using UiPath.TorvaVio.ValidationStation.Properties;
using UiPath.TorvaVio.ValidationStation.Providers;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.ValidationStation.Host.Local
{
    /// <summary>
    /// Builds on CefSharpServiceBase, which receives the web app root folder and supplies window
    /// creation; this class adds the title, the URL and the bound modules.
    /// </summary>
    internal class ValidationStationService : CefSharpServiceBase
    {
        private readonly string _documentNameInTitle;
        private readonly string _documentId;
        private readonly IContentProvider _contentProvider;
        private readonly ITableProcessingDispatcher _tableProcessingDispatcher;
        private readonly ITranslationService _translationService;
        private readonly IDocumentInfoProvider _documentInfoProvider;
        private readonly IDataProvider _dataProvider;
        private readonly ICustomizationsProvider _customizationsProvider;
        private readonly ITelemetryProvider _telemetryProvider;

        /// <summary>
        /// The id is kept apart from the title name because it also builds the initial URL and keys
        /// every provider call.
        /// </summary>
        public ValidationStationService(string documentNameInTitle, string documentId, IContentProvider contentProvider, ITableProcessingDispatcher tableProcessingDispatcher, ITranslationService translationService, IDocumentInfoProvider documentInfoProvider, IDataProvider dataProvider, ICustomizationsProvider customizationsProvider, ITelemetryProvider telemetryProvider, string webAppRootFolder) : base(webAppRootFolder)
        {
            Check.NotEmpty(documentNameInTitle, nameof(documentNameInTitle));
            Check.NotEmpty(documentId, nameof(documentId));
            Check.NotNull(contentProvider, nameof(contentProvider));
            Check.NotNull(tableProcessingDispatcher, nameof(tableProcessingDispatcher));
            Check.NotNull(translationService, nameof(translationService));
            Check.NotEmpty(webAppRootFolder, nameof(webAppRootFolder));
            Check.NotNull(documentInfoProvider, nameof(documentInfoProvider));
            Check.NotNull(dataProvider, nameof(dataProvider));
            Check.NotNull(customizationsProvider, nameof(customizationsProvider));

            _documentNameInTitle = documentNameInTitle;
            _documentId = documentId;
            _contentProvider = contentProvider;
            _tableProcessingDispatcher = tableProcessingDispatcher;
            _translationService = translationService;
            _documentInfoProvider = documentInfoProvider;
            _dataProvider = dataProvider;
            _customizationsProvider = customizationsProvider;
            _telemetryProvider = telemetryProvider;
        }

        /// <summary>
        /// ShowDialog blocks until the window closes; an unset dialog result counts as false, so
        /// only an explicit true is reported as true.
        /// </summary>
        internal bool Start(WindowState windowState, IntPtr? ownerWindowHandle = null)
        {
            var window = CreateWindow(windowState, ownerWindowHandle);
            var result = window.ShowDialog();

            if (!result.HasValue)
            {
                return false;
            }

            return result.Value;
        }

        private Window CreateWindow(WindowState windowState, IntPtr? ownerWindowHandle)
        {
            // The localized WindowTitle template receives the document name as its only format
            // argument, index 0.
            var windowTitleTemplate = _translationService.GetTranslation(nameof(UiPath_TorvaVio_ValidationStation.WindowTitle), UiPath_TorvaVio_ValidationStation.ResourceManager).Translation;
            // Escaping keeps the id a single path segment; for example, id "inv 1/2" becomes
            // extractioncms/inv%201%2F2.
            var initialUrl = $"extractioncms/{Uri.EscapeDataString(_documentId)}";
            var windowTitle = string.Format(windowTitleTemplate, _documentNameInTitle);

            return base.CreateWindow(windowTitle, initialUrl, windowState, ownerWindowHandle);
        }

        /// <summary>
        /// Reads the validated data back from the content provider; null means nothing is stored
        /// for this id and is raised with the localized retrieval message.
        /// </summary>
        internal async Task<ExtractedData> GetResult()
        {
            var context = new OperationContext(_documentId, CancellationToken.None);
            var result = await _contentProvider.GetResults(context);

            if (result == null)
            {
                throw new Exception(UiPath_TorvaVio_ValidationStation_Host_Local.UnableToRetrieveExtractionResultsException);
            }

            return result;
        }

        /// <summary>
        /// Returns the exception instead of throwing it, so the presenter can choose between
        /// reporting and throwing. With a stored report, the report's DocumentId and Reason fill
        /// the ErrorValidatingDocumentException template. Without one, a plain Exception carries
        /// the retrieval message.
        /// </summary>
        internal async Task<Exception> CreateException()
        {
            var context = new OperationContext(_documentId, CancellationToken.None);
            var exceptionReport = await _contentProvider.GetExceptionReport(context);

            if (exceptionReport == null)
            {
                return new Exception(UiPath_TorvaVio_ValidationStation_Host_Local.UnableToRetrieveExceptionReportException);
            }

            return new ReportDocumentException(string.Format(UiPath_TorvaVio_ValidationStation_Host_Local.ErrorValidatingDocumentException, exceptionReport.DocumentId, exceptionReport.Reason));
        }

        /// <summary>
        /// Passes this document's id to the telemetry provider; with the in-memory provider this
        /// throws if the page never saved telemetry.
        /// </summary>
        internal string GetTelemetry()
        {
            return _telemetryProvider.GetTelemetry(_documentId);
        }

        protected override void RegisterModules(ChromiumWebBrowser browser, Window window)
        {
            // Each call builds fresh module instances; DocumentModule gets a WindowService around
            // this window so its submit methods can close it.
            var documentModule = new DocumentModule(_documentInfoProvider, _dataProvider, _customizationsProvider, new WindowService(window));
            var formatModule = new FormatModule(_tableProcessingDispatcher, _contentProvider);
            var translationModule = new TranslationModule(_translationService);
            var userSettingsModule = new UserSettingsModule();
            var telemetryModule = new TelemetryModule(_telemetryProvider);

            // The registered names are how page script reaches each module, and with isAsync true
            // the bound methods return promises in the page.
            browser.JavascriptObjectRepository.Register("documentModule", documentModule, isAsync: true);
            browser.JavascriptObjectRepository.Register("formatModule", formatModule, isAsync: true);
            browser.JavascriptObjectRepository.Register("translationModule", translationModule, isAsync: true);
            browser.JavascriptObjectRepository.Register("userSettingsModule", userSettingsModule, isAsync: true);
            browser.JavascriptObjectRepository.Register("telemetryModule", telemetryModule, isAsync: true);
        }
    }
}
