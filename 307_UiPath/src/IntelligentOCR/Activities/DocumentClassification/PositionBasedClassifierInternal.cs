/*
 * Classifies a document by matching it against stored position-based form templates, as a workflow
 * activity allowed only under a classify-document scope. Templates live in local storage under
 * .local/PositionData, keyed by PersistenceId, and CacheMetadata only checks that they exist,
 * warning when they do not. At run time ExecuteAsync reads the DOM and document types and loads
 * the original file from DocumentPath. It then builds a matching processor over the template
 * storage with the no-signature detector and the no-op server caller. A successful match is mapped
 * into a single classification, and a failed match yields an empty result.
 */
using System;
using System.Activities;
using System.Activities.Validation;
using System.Collections.Immutable;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.DocumentProcessing.Contracts.Classification;
using UiPath.DocumentProcessing.Contracts.Results;
using UiPath.IntelligentOCR.Activities.Constraints;
using UiPath.IntelligentOCR.Activities.Prerequisites;
using UiPath.OCR.Contracts;
using UiPath.TorvaVio.Data;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.ImageProcessing;
using UiPath.TorvaVio.ImageProcessing.EmptyAreaDetection;
using UiPath.TorvaVio.ImageProcessing.SignatureDetection;
using UiPath.TorvaVio.PositionBasedExtraction;
using UiPath.TorvaVio.PositionBasedExtraction.OutCome;
using UiPath.TorvaVio.PositionBasedExtraction.Storage;
using UiPath.TorvaVio.Utils.DocumentUnderstandingClient;

namespace UiPath.IntelligentOCR.Activities.DocumentClassification
{
    /// <summary>
    /// Both serialized properties are hidden from the property grid, and the template storage is
    /// constructed with this instance as its persistence object.
    /// </summary>
    [LocalizedDescription("PositionBasedClassifierActivityDescription")]
    [LocalizedDisplayName("PositionBasedClassifierActivityName")]
    internal class PositionBasedClassifierInternal : ClassifierAsyncTaskActivity, IFormTemplatesPersistenceObject
    {
        [Browsable(false)]
        public string SerializedTemplates { get; set; }

        [Browsable(false)]
        public string SerializedSettings { get; set; }

        public PositionBasedClassifierInternal()
        {
            // Registers the position-based storage prerequisite with ActivityPrerequisites on
            // every construction, before the parent constraint is added.
            ActivityPrerequisites.Initialize(new PositionBasedExtractionStoragePrerequisite());

            Constraints.Add(ParentConstraint.CheckThatParentsAreOfType<PositionBasedClassifierInternal>(new Type[] { typeof(ClassifyDocumentScope) },
              string.Format(CultureInfo.CurrentCulture, UiPath.IntelligentOCR.Activities.Properties.UiPath_IntelligentOCR_Activities.ValidateParentError,
              string.Format(CultureInfo.CurrentCulture, "{0}", UiPath.IntelligentOCR.Activities.Properties.UiPath_IntelligentOCR_Activities.ClassifyDocumentScopeDisplayName))));

            // Defaults are an empty JSON array of templates and an empty JSON object of settings,
            // so a new activity starts with no templates.
            SerializedTemplates = "[]";
            SerializedSettings = "{}";
        }

        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // Without a PersistenceId there is no storage location to check, so validation ends
            // here with no warning.
            if (string.IsNullOrEmpty(PersistenceId))
            {
                return;
            }

            var formTemplateStorage = new FormTemplateStorage(Path.Combine(".local", "PositionData"), PersistenceId, this);

            // This method is used for validation and should not create new data or it will break design-time extraction training.
            if (!formTemplateStorage.AreTemplatesPresent())
            {
                // The true flag makes this a warning, so missing templates do not count as a
                // validation error.
                metadata.AddValidationError(new ValidationError(UiPath.IntelligentOCR.Activities.Properties.UiPath_IntelligentOCR_Activities.PositionBasedNoTemplatesArePresent, true));
            }
        }

        private UiPath.TorvaVio.Data.DocumentModel.TokenizedDocument GetDom(System.Activities.ActivityContext context)
        {
            // A missing DOM argument and a DOM mapped to null raise different messages.
            var tokenizedDocument = UiPath.TorvaVio.Data.DocumentModel.DocumentMapper.Map(DocumentObjectModel.Get(context) ?? throw new ArgumentException(UiPath.IntelligentOCR.Activities.Properties.UiPath_IntelligentOCR_Activities.MissingDomException));
            if (tokenizedDocument == null)
            {
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, UiPath.IntelligentOCR.Activities.Properties.UiPath_IntelligentOCR_Activities.ValidationStationInvalidDataException, "DocumentObjectModel"));
            }

            return tokenizedDocument;
        }

        private async Task<Content> GetContent(System.Activities.ActivityContext context, CancellationToken cancellationToken)
        {
            // The path is required. The OperationContext is named after the file name without
            // extension; for example, a path ending in invoice.pdf gives the id "invoice".
            var path = DocumentPath.Get(context) ?? throw new ArgumentException(UiPath.IntelligentOCR.Activities.Properties.UiPath_IntelligentOCR_Activities.MissingOriginalFilePathException);
            Content content = null;
            try
            {
                content = await Content.GetContentFromDiskAsync(new UiPath.TorvaVio.Data.OperationContext(Path.GetFileNameWithoutExtension(path), cancellationToken), path).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, UiPath.IntelligentOCR.Activities.Properties.UiPath_IntelligentOCR_Activities.UnableToLoadOriginalDocument, path), ex);
            }

            return content ?? throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, UiPath.IntelligentOCR.Activities.Properties.UiPath_IntelligentOCR_Activities.UnableToLoadOriginalDocument, path));
        }

        private ClassifierDocumentType[] GetDocumentTypes(System.Activities.ActivityContext context)
        {
            var documentTypes = DocumentTypes.Get(context);
            // Null and empty arrays both throw.
            if (documentTypes == null || !documentTypes.Any())
            {
                throw new ArgumentException(UiPath.IntelligentOCR.Activities.Properties.UiPath_IntelligentOCR_Activities.MissingDocumentTypes);
            }
            return documentTypes;
        }

        protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            var tokenizedDocument = GetDom(context);
            var documentTypes = GetDocumentTypes(context);
            using global::UiPath.TorvaVio.PositionBasedExtraction.Storage.FormTemplateStorage storage = new global::UiPath.TorvaVio.PositionBasedExtraction.Storage.FormTemplateStorage(Path.Combine(".local", "PositionData"), PersistenceId, this);
            UiPath.TorvaVio.PositionBasedExtraction.Storage.FieldTemplateMetadataProvider fieldTemplateMetadataProvider = new UiPath.TorvaVio.PositionBasedExtraction.Storage.FieldTemplateMetadataProvider(storage);
            ISignatureDetector detector = new NoSignatureDetectionEngine();
            IDocumentUnderstandingServerCaller serverCaller = new NoOpDUServerCaller();
            PositionBasedExtractionProcessor processor = new PositionBasedExtractionProcessor(storage, fieldTemplateMetadataProvider, serverCaller, detector, new EmptyAreaDetector());
            // The activity's cancellation token reaches only this content load.
            var content = await GetContent(context, cancellationToken);
            var documentTypeIds = documentTypes.Select(t => t.DocumentTypeId).ToArray();
            // Matching is passed CancellationToken.None, and the outcome is disposed at method
            // end, after the mapping below has used it.
            using var outCome = await processor.TryMatch(tokenizedDocument, content, documentTypeIds, CancellationToken.None);
            // An unsuccessful match is not an error; the result is an empty Classifications array.
            if (!outCome.IsMatchSuccessful)
            {
                Action<AsyncCodeActivityContext> emptyResultsHandler1 = (endContext) => ClassifierResult.Set(endContext, new ClassifierResult { Classifications = new ClassificationResult[0] });
                return emptyResultsHandler1;
            }

            // Mapping uses the outcome, all document types, the DOM and the content. It runs here
            // while the outcome and storage are still undisposed, so only the finished result is
            // captured by the delegate.
            var classificationResult = UiPath.TorvaVio.PositionBasedExtraction.ClassificationResultMapper.Map(outCome, documentTypes.ToImmutableArray(), tokenizedDocument, content);
            var classifierResult = new ClassifierResult { Classifications = new[] { classificationResult } };
            Action<AsyncCodeActivityContext> classifierResultHandler = (endContext) => ClassifierResult.Set(endContext, classifierResult);
            return classifierResultHandler;
        }
    }
}
