/*
 * Defines an abstract asynchronous activity that creates a document action through an orchestrator
 * client and returns typed action data. Derived classes supply the action type, a stream for the
 * document path and the mapping from the task response to `T`. `GenerateEncodedDocument` turns the
 * original file, its text and its document object model into an optimized PDF encoded as a data
 * URI. When the asynchronous call finishes, `OnProcessResponse` builds `T` through the derived
 * mapping, stamps the common task fields on it and writes it to `ActionOutput`. At design time,
 * `CacheMetadata` rejects the activity when no bucket folder path is bound.
 */
using System;
using System.Activities;
using System.Activities.Validation;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.DocumentProcessing.Contracts.Taxonomy;
using UiPath.DocumentUnderstanding.Persistence;
using UiPath.IntelligentOCR.Activities.Actions.Model;
using UiPath.IntelligentOCR.Activities.Actions.Utils;
using UiPath.IntelligentOCR.Activities.Properties;
using UiPath.TorvaVio.Data;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.Data.Extraction;
using UiPath.TorvaVio.Data.Providers.Memory;
using UiPath.TorvaVio.PDF.Optimization;
using UiPath.TorvaVio.PDF.Optimization.Processors;

namespace UiPath.IntelligentOCR.Activities {
    public abstract class BaseCreateDocumentAction<T> : BaseOrchestratorClientAsyncActivity
        where T : DocumentActionData {
        /// <summary>
        /// Fixed once by the constructor from the value the derived class passes in.
        /// </summary>
        protected readonly DocumentActionType DocumentActionType;

        [RequiredArgument]
        [LocalizedCategory(nameof(UiPath_IntelligentOCR_Activities.ActionDetails))]
        [LocalizedDisplayName(nameof(UiPath_IntelligentOCR_Activities.ActionTitleDisplayName))]
        [LocalizedDescription(nameof(UiPath_IntelligentOCR_Activities.ActionTitleDescription))]
        public InArgument<string> ActionTitle { get; set; }

        [LocalizedCategory(nameof(UiPath_IntelligentOCR_Activities.ActionDetails))]
        [LocalizedDisplayName(nameof(UiPath_IntelligentOCR_Activities.ActionCatalogDisplayName))]
        [LocalizedDescription(nameof(UiPath_IntelligentOCR_Activities.ActionCatalogDescription))]
        public InArgument<string> ActionCatalog { get; set; }

        [RequiredArgument]
        [LocalizedCategory(nameof(UiPath_IntelligentOCR_Activities.ActionDetails))]
        [LocalizedDisplayName(nameof(UiPath_IntelligentOCR_Activities.ActionPriorityDisplayName))]
        [LocalizedDescription(nameof(UiPath_IntelligentOCR_Activities.ActionPriorityDescription))]
        public InArgument<DocumentActionPriority> ActionPriority { get; set; }

        [RequiredArgument]
        [LocalizedCategory(nameof(UiPath_IntelligentOCR_Activities.StorageDetails))]
        [LocalizedDisplayName(nameof(UiPath_IntelligentOCR_Activities.BucketNameDisplayName))]
        [LocalizedDescription(nameof(UiPath_IntelligentOCR_Activities.BucketNameDescription))]
        public InArgument<string> BucketName { get; set; }

        [LocalizedCategory(nameof(UiPath_IntelligentOCR_Activities.StorageDetails))]
        [LocalizedDisplayName(nameof(UiPath_IntelligentOCR_Activities.BucketDirectoryPathDisplayName))]
        [LocalizedDescription(nameof(UiPath_IntelligentOCR_Activities.BucketDirectoryPathDescription))]
        public InArgument<string> BucketFolderPath { get; set; }

        [RequiredArgument]
        [LocalizedDisplayName(nameof(UiPath_IntelligentOCR_Activities.DocumentPathDisplayName))]
        [LocalizedDescription(nameof(UiPath_IntelligentOCR_Activities.DocumentPathDescription))]
        public InArgument<string> DocumentPath { get; set; }

        [RequiredArgument]
        [LocalizedDisplayName(nameof(UiPath_IntelligentOCR_Activities.DocumentTextDisplayName))]
        [LocalizedDescription(nameof(UiPath_IntelligentOCR_Activities.DocumentTextDescription))]
        public InArgument<string> DocumentText { get; set; }
        
        [RequiredArgument]
        [LocalizedDisplayName(nameof(UiPath_IntelligentOCR_Activities.DocumentObjectModelDisplayName))]
        [LocalizedDescription(nameof(UiPath_IntelligentOCR_Activities.DocumentObjectModelDescription))]
        public InArgument<Document> DocumentObjectModel { get; set; }

        [RequiredArgument]
        [LocalizedDisplayName(nameof(UiPath_IntelligentOCR_Activities.TaxonomyDisplayName))]
        [LocalizedDescription(nameof(UiPath_IntelligentOCR_Activities.TaxonomyDescription))]
        public InArgument<DocumentTaxonomy> Taxonomy { get; set; }

        [LocalizedCategory(nameof(UiPath_IntelligentOCR_Activities.ActionOutputCategory))]
        [LocalizedDisplayName(nameof(UiPath_IntelligentOCR_Activities.ActionOutputDisplayName))]
        public OutArgument<T> ActionOutput { get; set; }

        protected BaseCreateDocumentAction( IOrchestratorService service, DocumentActionType documentActionType )
            : base(service) {

            // The literal default means the required priority argument is already bound when the
            // activity is created, so validation passes unless the user clears it.
            ActionPriority = DocumentActionPriority.Medium;
            DocumentActionType = documentActionType;
        }

        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // `BucketFolderPath` is not marked as required, so it is checked here instead. Only
            // the presence of a bound expression is tested, so an expression that evaluates to an
            // empty string still passes.
            if (BucketFolderPath?.Expression == null) {
                metadata.AddValidationError(new ValidationError(UiPath_IntelligentOCR_Activities.BucketDirectoryPathNotSetError));
            }
        }

        /// <summary>
        /// Hook through which derived classes turn `DocumentPath` into a readable stream.
        /// </summary>
        protected abstract Stream GetFileStream( string documentPath );

        /// <summary>
        /// Maps the orchestrator's task response to the typed output. `folderPath` is the value of
        /// the `FolderPath` argument that `OnProcessResponse` reads.
        /// </summary>
        protected abstract T GetActionData( TaskDataDto taskDataDto, string folderPath );

        /// <summary>
        /// Virtual so that derived classes can swap how files are named inside the bucket folder.
        /// </summary>
        protected virtual IBucketFileNamer GetBucketFileNamer(string bucketFolderPath) {
            return new BucketFileNamer(bucketFolderPath);
        }

        /// <summary>
        /// Builds content from the original stream, wraps it with the mapped document object model
        /// and the text in an in-memory provider, optimizes it into a PDF, and returns that PDF as
        /// a data URI string.
        /// </summary>
        protected virtual async Task<string> GenerateEncodedDocument(
            string documentId,
            string documentPath,
            Stream originalDocument,
            string text,
            Document document,
            CancellationToken cancellationToken
            ) {
            var context = new OperationContext(documentId, cancellationToken);
            // The content type comes from the file name in `documentPath`, so the path's extension
            // must match the stream's actual format.
            var content = await Content.CreateContentFromStreamAsync(context, originalDocument, ContentTypeUtilities.GetContentTypeFromFileName(documentPath));
            var tokenizedDocument = DocumentMapper.Map(document);
            // Only the content, the document object model and the text are supplied; the
            // extraction and classifier results are left null.
            var provider = new MemoryContentProvider(content: content, extractionResults: (ExtractedData)null, classifierResult: null, dom: tokenizedDocument, text);
            Content contentPdf = await GenerateOptimizedPdf(provider, context);
            // Rewinds the caller's stream after it was read to build the content, so later reads
            // start from the first byte. `Stream.Seek` throws `NotSupportedException` on a stream
            // that cannot seek.
            originalDocument.Seek(0, SeekOrigin.Begin);
            return await UiPath.TorvaVio.Data.Providers.DocumentInfoProvider.CreateDataUri(contentPdf);
        }

        /// <summary>
        /// Runs the image processor and then the PDF processor over the provider. The builder's
        /// output is not returned directly; the provider's original content is read back after the
        /// build, and that is what the caller encodes.
        /// </summary>
        private async Task<Content> GenerateOptimizedPdf( UiPath.TorvaVio.Data.Contracts.IContentProvider contentProvider, OperationContext context) {
            var processors = new List<IProcessor>
            {
                new ImageProcessor(),
                new PdfProcessor()
            };

            var pdfBuilder = new DefaultOptimizedPdfBuilder(contentProvider, processors);
            await pdfBuilder.GenerateOptimizedPdf(context);
            return await contentProvider.GetOriginal(context);
        }

        protected override void OnProcessResponse( AsyncCodeActivityContext context, IAsyncResult result ) {
            var folderPath = context.GetValue(FolderPath);
            // The asynchronous result is a completed `Task<object>`, so `.Result` does not wait.
            // The `as` cast gives null for any result that is not a `TaskDataDto`.
            var dataDto = ((Task<object>)result).Result as TaskDataDto;

            var actionData = GetActionData(dataDto, folderPath);
            // These common fields are assigned after `GetActionData`, so they replace any values
            // the derived mapping set for URL, title, priority and catalog.
            actionData.TaskUrl = GetTaskUrl(context, dataDto.Id);
            actionData.Title = ActionTitle.Get(context);
            actionData.Priority = ActionPriority.Get(context);  
            // `ActionCatalog` is optional, so the catalog name can be null.
            actionData.TaskCatalogName = ActionCatalog.Get(context);
            ActionOutput.Set(context, actionData); 
        }
    }
}
