/*
 * Hosts the classification station web page in a CefSharp window for one document. It builds the
 * window title, opens the window modally and exposes the document and user settings modules to
 * page script. After the dialog closes, the caller reads either the saved classifier result or the
 * exception report through the shared content provider. Which of the two it reads depends on
 * whether Start returned true.
 */
using System;
using System.Threading.Tasks;

using CefSharp.Wpf;

using UiPath.DocumentProcessing.Contracts.Classification;
using UiPath.DocumentUnderstanding.Contracts.Exception;
using UiPath.TorvaVio.ClassificationStation.Host.Local.Modules;
using UiPath.TorvaVio.Data;
using UiPath.TorvaVio.Data.Contracts;
using UiPath.TorvaVio.Host.Local.Infrastructure;
using UiPath.TorvaVio.Localization;
using UiPath.TorvaVio.Utils;
using UiPath.TorvaVio.WPF;

namespace UiPath.TorvaVio.ClassificationStation.Host.Local
{
    internal class ClassificationStationService : CefSharpServiceBase
    {
        private readonly string _documentNameInTitle;
        private readonly string _documentId;
        private readonly IContentProvider _contentProvider;
        private readonly ITranslationService _translationService;
        private readonly IDocumentInfoProvider _documentInfoProvider;
        private readonly IClassificationResultsProvider _classificationResultsProvider;

        public ClassificationStationService(string documentNameInTitle, string documentId,
            IContentProvider contentProvider, ITranslationService translationService,
            IDocumentInfoProvider documentInfoProvider, IClassificationResultsProvider classificationResultsProvider,
            string webAppRootFolder) : base(webAppRootFolder)
        {
            Check.NotEmpty(documentNameInTitle, nameof(documentNameInTitle));
            Check.NotEmpty(documentId, nameof(documentId));
            Check.NotNull(contentProvider, nameof(contentProvider));
            Check.NotNull(translationService, nameof(translationService));
            Check.NotEmpty(webAppRootFolder, nameof(webAppRootFolder));
            Check.NotNull(documentInfoProvider, nameof(documentInfoProvider));
            Check.NotNull(classificationResultsProvider, nameof(classificationResultsProvider));

            _documentNameInTitle = documentNameInTitle;
            _documentId = documentId;
            _contentProvider = contentProvider;
            _translationService = translationService;
            _documentInfoProvider = documentInfoProvider;
            _classificationResultsProvider = classificationResultsProvider;
        }

        /// <summary>
        /// The optional owner handle is forwarded to window creation. The return value is true only
        /// when ShowDialog returns true, so both false and null yield false.
        /// </summary>
        internal bool Start(IntPtr? ownerWindowHandle = null)
        {
            // Falls back to the resource WindowTitle when the translation service returns no entry
            // or an entry with a null Translation.
            string translationEntry = _translationService.GetTranslation("WindowTitle", Properties.UiPath_TorvaVio_ClassificationStation.ResourceManager)?.Translation ?? Properties.UiPath_TorvaVio_ClassificationStation.WindowTitle;
            // The id is escaped so it can be placed in the page address; for example, "a b/c"
            // becomes "a%20b%2Fc".
            string documentEncodedForUri = Uri.EscapeDataString(_documentId) ?? "";
            // The title template's {0} placeholder is filled with the document name.
            string title = string.Format(translationEntry, _documentNameInTitle);
            return CreateWindow(title, documentEncodedForUri, System.Windows.WindowState.Maximized, ownerWindowHandle).ShowDialog() == true;
        }

        /// <summary>
        /// Reads the classifier result from the content provider after the dialog closes. It throws
        /// ClassificationStationException when none is stored.
        /// </summary>
        internal async Task<ClassifierResult> GetResult()
        {
            var ctx = new OperationContext(_documentId, System.Threading.CancellationToken.None);
            ClassifierResult result = await _contentProvider.GetClassifierResults(ctx);
            if (result == null)
            {
                throw new ClassificationStationException(Properties.UiPath_TorvaVio_ClassificationStation.UnableToRetrieveClassificationResultsException);
            }

            return result;
        }

        /// <summary>
        /// Returns the exception rather than throwing it, and the caller throws it. When no report
        /// is stored, a generic message is used; otherwise the message is formatted with the
        /// report's DocumentId and Reason.
        /// </summary>
        internal async Task<Exception> CreateException()
        {
            var ctx = new OperationContext(_documentId, System.Threading.CancellationToken.None);
            ExceptionReport report = await _contentProvider.GetExceptionReport(ctx);
            if (report == null)
            {
                return new Exception(Properties.UiPath_TorvaVio_ClassificationStation.UnableToRetrieveExceptionReportException);
            }
            return new Exception(string.Format(Properties.UiPath_TorvaVio_ClassificationStation.ErrorValidatingDocumentException, report.DocumentId, report.Reason));
        }

        /// <summary>
        /// A new DocumentModule is bound to this particular window through WindowService, so its
        /// submit methods can close the window.
        /// </summary>
        protected override void RegisterModules(ChromiumWebBrowser browser, System.Windows.Window window)
        {
            var documentModule = new DocumentModule(_documentInfoProvider, _classificationResultsProvider, new WindowService(window));
            var userSettingsModule = new UserSettingsModule();
            
            // The third argument registers the objects as asynchronous CefSharp bindings, so
            // script calls on "documentModule" and "userSettingsModule" return promises. Page
            // script must use these exact names.
            browser.JavascriptObjectRepository.Register("documentModule", documentModule, true);
            browser.JavascriptObjectRepository.Register("userSettingsModule", userSettingsModule, true);
        }
    }
}
