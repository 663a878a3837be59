/*
 * Classifies a digitized document by comparing it with keyword vectors learned earlier, given
 * either inline as text or as a file on disk. Design-time metadata demands exactly one of the two
 * learning inputs, and the constructor ties the activity to a classification scope parent. At run
 * time ExecuteAsync reads and checks every input, gets a request handler for the endpoint and key,
 * and runs a page-based licence check. It then builds a vector-space classifier over the chosen
 * keyword source and the requested document type ids. The mapped classifications are captured in a
 * callback that writes the output when the asynchronous work ends.
 */
using System;
using System.Activities;
using System.Collections.Immutable;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.DocumentProcessing.Contracts.Classification;
using UiPath.IntelligentOCR.Activities.Constraints;
using UiPath.IntelligentOCR.Activities.Properties;
using UiPath.IntelligentOCR.Activities.Utils;
using UiPath.TorvaVio.Data;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.DocumentClassification.Classification.KeywordVectorClassification;
using UiPath.TorvaVio.DocumentClassification.Mappers;
using UiPath.TorvaVio.DocumentClassification.Storage;
using UiPath.TorvaVio.Utils;
using UiPath.TorvaVio.Utils.DocumentUnderstandingClient;

namespace UiPath.IntelligentOCR.Activities.DocumentClassification
{
    [LocalizedDisplayName("IntelligentKeywordClassifierDisplayName")]
    [LocalizedDescription("IntelligentKeywordClassifierDescription")]
    public partial class IntelligentKeywordClassifier : ClassifierAsyncTaskActivity
    {
        /// <summary>
        /// Initial value of Endpoint, so the required argument is already filled in on a newly
        /// added activity.
        /// </summary>
        private const string DefaultEndpoint = "https://intelligentkeywords.example/";

        [LocalizedCategory("Input")]
        [LocalizedDisplayName("LearningFilePathDisplayName")]
        [LocalizedDescription("LearningFilePathDescription")]
        public InArgument<string> LearningFilePath { get; set; }

        [LocalizedCategory("Input")]
        [LocalizedDisplayName("LearningDataDisplayName")]
        [LocalizedDescription("LearningDataDescription")]
        public InArgument<string> LearningData { get; set; }

        [LocalizedCategory("Input")]
        [LocalizedDisplayName("IntelligentKeywordClassifierApiKeyDisplayName")]
        [LocalizedDescription("IntelligentKeywordClassifierApiKeyDescription")]
        public InArgument<string> ApiKey { get; set; }

        /// <summary>
        /// Required, and defaulted to DefaultEndpoint through the implicit string-to-argument
        /// conversion; a null evaluated value still fails at run time in GetEndpoint.
        /// </summary>
        [RequiredArgument]
        [LocalizedCategory("Input")]
        [LocalizedDisplayName("IntelligentKeywordClassifierEndpointDisplayName")]
        [LocalizedDescription("IntelligentKeywordClassifierEndpointDescription")]
        public virtual InArgument<string> Endpoint { get; set; } = DefaultEndpoint;

        /// <summary>
        /// Supplies the request handler for each run; it lives as long as the activity and is
        /// released in Dispose(bool).
        /// </summary>
        private readonly IProvideRequestHandler _requestHandlerProvider = new ApiKeyBasedLicensingHandler();

        public IntelligentKeywordClassifier()
        {
            // Validation fails unless the activity sits inside a ClassifyDocumentScope; the error
            // message embeds that scope's localized display name.
            Constraints.Add(ParentConstraint.CheckThatParentsAreOfType<IntelligentKeywordClassifier>(
                new[] { typeof(ClassifyDocumentScope) },
                string.Format(CultureInfo.CurrentCulture,
                    UiPath_IntelligentOCR_Activities.ValidateParentError,
                    string.Format(CultureInfo.CurrentCulture,
                        UiPath_IntelligentOCR_Activities.ClassifyDocumentScopeDisplayName))));
        }

        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // Checks bound expressions, not run-time values: both bound or both unbound adds the
            // one-and-only-one error, so exactly one learning input must be set at design time.
            if ((LearningFilePath?.Expression != null && LearningData?.Expression != null) ||
                (LearningFilePath?.Expression == null && LearningData?.Expression == null))
            {
                metadata.AddValidationError(string.Format(
                    UiPath.IntelligentOCR.Activities.Properties.UiPath_IntelligentOCR_Activities.OneAndOnlyOneFieldMustBeFilledIn,
                    UiPath.IntelligentOCR.Activities.Properties.UiPath_IntelligentOCR_Activities.LearningFilePathDisplayName,
                    UiPath.IntelligentOCR.Activities.Properties.UiPath_IntelligentOCR_Activities.LearningDataDisplayName));
            }
        }

        /// <summary>
        /// Classifies the document against the keyword vectors of the learning data (inline data
        /// first, else the learning file), after the licence check for its pages; every document
        /// type found becomes one classification.
        /// </summary>
        protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            // Inputs are read and checked before any network call, so a missing learning source,
            // endpoint, document or type list fails without contacting the service.
            var (learningData, learningPath) = GetLearningDataAndLearningPath(context);
            var endpoint = GetEndpoint(context);
            var apiKey = GetApiKey(context);
            var document = GetDom(context);
#pragma warning disable CS0612 // Type or member is obsolete
            var documentTypeIds = GetDocumentTypes(context).Select(d => d.DocumentTypeId).ToImmutableArray();
#pragma warning restore CS0612 // Type or member is obsolete

            // A provider that yields no handler is replaced by NoopRequestHandler, so the licence
            // check always receives a non-null handler.
            var requestHandler = await _requestHandlerProvider.GetRequestHandler(context, endpoint, apiKey, cancellationToken)
                ?? new NoopRequestHandler();
            // Licensing is by page count; a document with zero pages skips the check entirely.
            await CheckLicense(endpoint, apiKey, document.Pages.Length, requestHandler, cancellationToken);

            // Inline learning data wins whenever it is non-null; the file provider is used only
            // when the data was null and the path was found to exist.
            IKeywordVectorProvider storage = learningData != null
                ? (IKeywordVectorProvider)new StringKeywordVectorProvider(learningData)
                : new FileKeywordVectorProvider(learningPath);
            var classifier = new VectorSpaceClassifier(storage, documentTypeIds);
            // The operation context carries the document id and the activity's cancellation token.
            var dataPoints = await classifier.ExtractDocumentTypes(document, new OperationContext(document.DocumentId, cancellationToken));

            var result = new ClassifierResult
            {
                Classifications = dataPoints.Select(DocumentTypeDataPointMapper.Map).ToArray()
            };
            // The result is computed here but only written to ClassifierResult when the returned
            // callback runs with the end context.
            return endContext => ClassifierResult.Set(endContext, result);
        }

        private async Task CheckLicense(string endpoint, string apiKey, int pageCount, IRequestHandler requestHandler, CancellationToken token)
        {
            // An empty document has nothing to license, so no authenticator or server caller is
            // created.
            if (pageCount == 0)
            {
                return;
            }

            // The authenticator is disposed once the awaited licence call finishes or throws.
            using (var authenticator = new DUServerAuthenticator())
            {
                var duServerCaller = new DUServerCaller(
                    authenticator,
                    endpoint,
                    apiKey,
                    "IKC",
                    requestHandler);

                await duServerCaller.CheckLicense(
                    pageCount,
                    token);
            }
        }

        private TokenizedDocument GetDom(ActivityContext context)
        {
            // A null DOM and a DOM the mapper cannot convert both end in ArgumentException, each
            // with its own message.
            var document = DocumentObjectModel.Get(context) ?? throw new ArgumentException(UiPath_IntelligentOCR_Activities.MissingDomException);
            var activityDocument = DocumentMapper.Map(document);
            if (activityDocument == null)
            {
                throw new ArgumentException(string.Format(UiPath_IntelligentOCR_Activities.ValidationStationInvalidDataException, nameof(DocumentObjectModel)));
            }

            return activityDocument;
        }

        private ClassifierDocumentType[] GetDocumentTypes(ActivityContext context)
        {
            var documentTypes = DocumentTypes.Get(context);
            if (documentTypes == null || !documentTypes.Any())
            {
                throw new ArgumentException(UiPath_IntelligentOCR_Activities.MissingDocumentTypes);
            }

            return documentTypes;
        }

        private string GetLearningPath(ActivityContext context, bool mandatory = false)
        {
            var learningFilePath = LearningFilePath.Get(context);
            if (mandatory && learningFilePath == null)
            {
                throw new ArgumentException(UiPath_IntelligentOCR_Activities.MissingLearningPathException);
            }

            // File.Exists returns false for a null path, so an unset path also ends in the
            // invalid-path exception.
            if (!File.Exists(learningFilePath))
            {
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, UiPath_IntelligentOCR_Activities.InvalidPathException, learningFilePath));
            }

            return learningFilePath;
        }

        private (string learningData, string learningPath) GetLearningDataAndLearningPath(AsyncCodeActivityContext context)
        {
            var learningData = LearningData.Get(context);
            string learningPath = null;
            // The path argument is only evaluated, and its file only checked, when LearningData is
            // null.
            if (learningData == null)
            {
                learningPath = GetLearningPath(context);
            }

            if ((learningData == null && learningPath == null)
                || (learningData != null && learningPath != null))
            {
                throw new ArgumentNullException(string.Format(
                    UiPath_IntelligentOCR_Activities.OneAndOnlyOneFieldMustBeFilledIn,
                    UiPath_IntelligentOCR_Activities.LearningFilePathDisplayName,
                    UiPath_IntelligentOCR_Activities.LearningDataDisplayName));
            }

            return (learningData, learningPath);
        }

        private string GetApiKey(AsyncCodeActivityContext context) => ApiKey.Get(context);

        /// <summary>
        /// A null endpoint fails fast; otherwise the value goes unchanged to the request handler
        /// and the licence check.
        /// </summary>
        private string GetEndpoint(AsyncCodeActivityContext context) => Endpoint.Get(context) ?? throw new ArgumentException(UiPath_IntelligentOCR_Activities.MissingEndpointException);

        protected override void Dispose(bool disposing)
        {
            // Base disposal releases the async implementation first; the request handler provider
            // is released only when disposing is true.
            base.Dispose(disposing);
            if (disposing)
            {
                _requestHandlerProvider.Dispose();
            }
        }
    }
}
