/*
 * Runs position-based form extraction inside a data extraction scope. ExecuteAsync reads the
 * tokenized DOM and the original file, opens the template storage keyed by PersistenceId, and
 * passes both to a PositionBasedExtractionProcessor together with the overlap threshold and the
 * requested fields. Only data points whose field id matches a requested field are kept. The
 * license check is sized by the pages actually processed and runs after extraction but before the
 * result is set, so a licensing failure leaves no result. The signature, handwriting and license
 * hooks are internal virtual so derived extractors can replace them, and the instance owns its
 * request handler provider and releases it in Dispose.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.DocumentProcessing.Contracts.DataExtraction;
using UiPath.DocumentProcessing.Contracts.Results;
using UiPath.IntelligentOCR.Activities.Constraints;
using UiPath.IntelligentOCR.Activities.DataExtraction.Metrics;
using UiPath.IntelligentOCR.Activities.Prerequisites;
using UiPath.IntelligentOCR.Activities.Properties;
using UiPath.IntelligentOCR.Activities.Utils;
using UiPath.TorvaVio.Data;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.Data.Extraction;
using UiPath.TorvaVio.ImageProcessing.EmptyAreaDetection;
using UiPath.TorvaVio.ImageProcessing.SignatureDetection;
using UiPath.TorvaVio.PositionBasedExtraction;
using UiPath.TorvaVio.PositionBasedExtraction.OutCome;
using UiPath.TorvaVio.PositionBasedExtraction.Storage;
using UiPath.TorvaVio.Telemetry;
using UiPath.TorvaVio.Utils;
using UiPath.TorvaVio.Utils.DocumentUnderstandingClient;
using Document = UiPath.DocumentProcessing.Contracts.Dom.Document;

namespace UiPath.IntelligentOCR.Activities.DataExtraction
{
    [LocalizedDisplayName(nameof(Resources.FormExtractorDisplayName))]
    [LocalizedDescription(nameof(Resources.FormExtractorDescription))]
    public class FormExtractor : ExtractorAsyncTaskActivity, IFormTemplatesPersistenceObject
    {
        /// <summary>
        /// Initial value of the Endpoint argument; a user-supplied endpoint replaces it.
        /// </summary>
        private const string DefaultEndpoint = "https://formextractor.example/";
        /// <summary>
        /// Created once per activity instance and disposed in Dispose(bool); ExecuteAsync asks it
        /// for a request handler on each run and uses a no-op handler when it returns null.
        /// </summary>
        private readonly IProvideRequestHandler _requestHandlerProvider = new ApiKeyBasedLicensingHandler();

        public FormExtractor()
        {
            // Sets up the prerequisite for the position-based template storage that CacheMetadata
            // and ExecuteAsync both open.
            ActivityPrerequisites.Initialize(new PositionBasedExtractionStoragePrerequisite());
            // Design-time constraint: placing the activity outside a DataExtractionScope reports
            // the formatted parent error.
            Constraints.Add(ParentConstraint.CheckThatParentsAreOfType<FormExtractor>(new[] { typeof(DataExtractionScope) }, string.Format(CultureInfo.CurrentCulture, Resources.ValidateParentError, Resources.DataExtractionScopeDisplayName)));
            // Default minimum overlap in percent, passed unchanged to ExtractData as
            // overlapPercent.
            MinOverlapPercentage = 65;
            // The serialized properties start as empty JSON (an array and an object) rather than
            // null.
            SerializedTemplates = "[]";
            SerializedSettings = "{}";
        }

        /// <summary>
        /// Product code passed to DUServerCaller for the license check; it is virtual so a derived
        /// extractor can report a different code.
        /// </summary>
        internal virtual string Product => "FE";

        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.FormExtractorApiKeyDisplayName))]
        [LocalizedDescription(nameof(Resources.FormExtractorApiKeyDescription))]
        public InArgument<string> ApiKey { get; set; }

        [RequiredArgument]
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.FormExtractorEndpointDisplayName))]
        [LocalizedDescription(nameof(Resources.FormExtractorEndpointDescription))]
        public virtual InArgument<string> Endpoint { get; set; } = DefaultEndpoint;

        [RequiredArgument]
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.MinOverlapPercentDisplayName))]
        [LocalizedDescription(nameof(Resources.MinOverlapPercentDescription))]
        public InArgument<int> MinOverlapPercentage { get; set; }

        [Browsable(false)]
        public string SerializedTemplates { get; set; }

        /// <summary>
        /// Kept for backwards compatibility only.
        /// </summary>
        [Obsolete("Kept for backwards compatibility only")]
        [Browsable(false)]
        public string SerializedSignatureFields { get; set; }

        [Browsable(false)]
        public string SerializedSettings { get; set; }

        /// <summary>
        /// Reports no document type capabilities; the fields to extract come from the
        /// ExtractorDocumentType argument at run time.
        /// </summary>
        public override Task<ExtractorDocumentTypeCapabilities[]> GetCapabilities()
        {
            return Task.FromResult(Array.Empty<ExtractorDocumentTypeCapabilities>());
        }

        /// <summary>
        /// Hook for signature detection. This class returns a NoSignatureDetectionEngine, and a
        /// derived class can override the hook to supply a different detector.
        /// </summary>
        internal virtual ISignatureDetector CreateSignatureDetectionEngine()
        {
            return new NoSignatureDetectionEngine();
        }

        /// <summary>
        /// Hook for the handwriting caller. This class returns a NoOpDUServerCaller and ignores
        /// every parameter, which stay available to overriding classes.
        /// </summary>
        internal virtual IDocumentUnderstandingServerCaller CreateHandwritingServerCaller(string endpoint, string apiKey, IRequestHandler requestHandler, DUServerAuthenticator authenticator)
        {
            return new NoOpDUServerCaller();
        }

        /// <summary>
        /// ExecuteAsync calls this after extraction with the number of pages processed. It uses its
        /// own authenticator, which is disposed once the server call completes.
        /// </summary>
        internal virtual async Task CheckLicense(string endpoint, string apiKey, int pageCount, IRequestHandler requestHandler, CancellationToken token)
        {
            if (pageCount == 0)
            {
                // we are not consuming anything, do not bother contacting the Licensing API
                return;
            }

            using (var authenticator = new DUServerAuthenticator())
            {
                var duServerCaller = new DUServerCaller(authenticator, endpoint, apiKey, Product, requestHandler);
                await duServerCaller.CheckLicense(pageCount, token);
            }
        }

        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // Without a PersistenceId there is no storage key, so the template check is skipped.
            if (string.IsNullOrEmpty(PersistenceId))
                return;

            // Uses the same folder and key as ExecuteAsync, so the check sees the templates that a
            // run would see.
            var templateStorage = new FormTemplateStorage(".local\\PositionData", PersistenceId, this);
            // The second argument marks this as a warning, not an error, so missing templates do
            // not block validation.
            if (!templateStorage.AreTemplatesPresent())
                metadata.AddValidationError(new System.Activities.Validation.ValidationError(Resources.PositionBasedNoTemplatesArePresent, true));
        }

        /// <summary>
        /// Throws ArgumentException when the DOM argument is unset or DocumentMapper cannot turn it
        /// into a TokenizedDocument.
        /// </summary>
        private TokenizedDocument GetDom(ActivityContext context)
        {
            Document dom = DocumentObjectModel.Get(context);

            if (dom == null)
                throw new ArgumentException(Resources.MissingDomException);

            var tokenizedDocument = DocumentMapper.Map(dom);
            if (tokenizedDocument == null)
                throw new ArgumentException(string.Format(Resources.ValidationStationInvalidDataException, nameof(DocumentObjectModel)));

            return tokenizedDocument;
        }

        private Content GetContent(ActivityContext context)
        {
            string documentPath = DocumentPath.Get(context);
            if (documentPath == null)
                throw new ArgumentException(Resources.MissingOriginalFilePathException);

            Content content = null;
            try
            {
                // The file name without its extension becomes the content name; for example,
                // docs/form.pdf gives form.
                content = Content.GetContentFromDisk(Path.GetFileNameWithoutExtension(documentPath), documentPath);
            }
            catch (Exception exception)
            {
                // Any load failure is rethrown as an ArgumentException that names the path and
                // keeps the cause as the inner exception.
                throw new ArgumentException(string.Format(Resources.UnableToLoadOriginalDocument, documentPath), exception);
            }

            if (content == null)
                throw new ArgumentException(string.Format(Resources.UnableToLoadOriginalDocument, documentPath));

            return content;
        }

        protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            ITelemetryService telemetryService = TelemetryService.GetInstance(context);

            TokenizedDocument tokenizedDocument = GetDom(context);

            int overlapPercent = MinOverlapPercentage.Get(context);
            ExtractorDocumentType capabilities = ExtractorDocumentType.Get(context);

            // A null endpoint or key becomes an empty string, so the substring check and the
            // server callers never receive null.
            string endpoint = Endpoint.Get(context) ?? string.Empty;
            string apiKey = ApiKey.Get(context) ?? string.Empty;

            Content content = GetContent(context);

            // Enterprise edition is inferred from a case-insensitive substring of the endpoint, so
            // a query containing Edition=Enterprise also matches; the flag is used only for
            // telemetry.
            var isEnterpriseEdition = MatchingUtils.Contains(endpoint, "edition=enterprise", StringComparison.OrdinalIgnoreCase);
            string documentTypeId = capabilities.DocumentTypeId;

            // The authenticator and the storage stay open until the result is built. The returned
            // continuation captures only the finished result, so it does not use either one after
            // disposal.
            using (var authenticator = new DUServerAuthenticator())
            using (var storage = new FormTemplateStorage(".local\\PositionData", PersistenceId, this))
            {
                var metadataProvider = new FieldTemplateMetadataProvider(storage);

                var signatureDetectionEngine = CreateSignatureDetectionEngine();

                var requestHandler = await _requestHandlerProvider.GetRequestHandler(context, endpoint, apiKey, cancellationToken)
                    ?? new NoopRequestHandler();

                IDocumentUnderstandingServerCaller handwritingCaller = CreateHandwritingServerCaller(endpoint, apiKey, requestHandler, authenticator);

                DocumentExtractionResult documentExtractionResult =
                    await new PositionBasedExtractionProcessor(storage, metadataProvider, handwritingCaller, signatureDetectionEngine, new EmptyAreaDetector())
                    .ExtractData(documentTypeId, tokenizedDocument, content, overlapPercent, capabilities.Fields, cancellationToken);

                // Drops data points for fields that were not requested, comparing FieldId
                // case-insensitively; a point for invoice_no is kept when Fields contains
                // Invoice_No.
                ResultsDataPoint[] resultsDataPoints = documentExtractionResult.DataPoints
                       .Where(p => capabilities.Fields.Any(c => string.Equals(c.FieldId, p.FieldId, StringComparison.OrdinalIgnoreCase)))
                       .Select(LogicalDocumentMapper.MapDataPoint).ToArray();

                var result = new ExtractorResult
                {
                    DataPoints = resultsDataPoints
                };

                // This must follow extraction because the page count comes from its result; if the
                // check throws, the activity fails and the result below is never set.
                await CheckLicense(endpoint, apiKey, documentExtractionResult.NbOfPagesProcessedForExtraction, requestHandler, cancellationToken);

                FormExtractorTelemetryService.TrackTelemetry(telemetryService, GetType().FullName, endpoint, isEnterpriseEdition, documentExtractionResult);

                return endContext => ExtractorResult.Set(endContext, result);
            }
        }

        /// <summary>
        /// Disposes the base first, then disposes the request handler provider only when called
        /// with disposing true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
                _requestHandlerProvider.Dispose();
        }
    }
}
