/*
 * Creates a document validation action in Orchestrator from a digitized document and its automatic
 * extraction results. It first checks that the extraction results line up with the document model.
 * It then resolves the target storage bucket and requests write URIs for each document component.
 * The components are uploaded compressed and in parallel, and only then is an external task
 * created whose data points at the uploaded blob keys. Telemetry is recorded after that, and the
 * created task is returned.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Rest;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.DocumentProcessing.Contracts.Results;
using UiPath.DocumentProcessing.Contracts.Taxonomy;
using UiPath.DocumentUnderstanding.Persistence;
using UiPath.DocumentUnderstanding.Persistence.Extensions;
using UiPath.DocumentUnderstanding.Persistence.Models;
using UiPath.IntelligentOCR.Activities.Actions.Metrics;
using UiPath.IntelligentOCR.Activities.Actions.Model;
using UiPath.IntelligentOCR.Activities.Properties;
using UiPath.IntelligentOCR.Activities.Utils;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.Data.Extraction;
using UiPath.TorvaVio.PDF;
using UiPath.TorvaVio.Telemetry;
using UiPath.TorvaVio.Utils;
using UiPath.TorvaVio.Utils.FileSystem;
using OrchestratorDocumentValidationData = UiPath.DocumentUnderstanding.Contracts.DocumentValidationData;

namespace UiPath.IntelligentOCR.Activities
{
    /// <summary>
    /// Activity that supplies validation-specific inputs, file access and task-data mapping to the
    /// shared create-document-action flow of its base class.
    /// </summary>
    [LocalizedDisplayName("CreateDocumentValidationActionActivityName")]
    [LocalizedDescription("CreateDocumentValidationActionDescription")]
    public class CreateDocumentValidationAction : BaseCreateDocumentAction<DocumentValidationActionData>
    {
        /// <summary>
        /// Read through GetValueOrEmpty keyed by the document file name, unlike the other inputs,
        /// which are read with a required-value message.
        /// </summary>
        [LocalizedCategory("DocumentValidationDataInput")]
        [LocalizedDisplayName("AutomaticExtractionResultsDisplayName")]
        [LocalizedDescription("AutomaticExtractionResultsDescription")]
        public InArgument<ExtractionResult> AutomaticExtractionResults { get; set; }

        /// <summary>
        /// Takes the service as a parameter so a different implementation can be supplied, and
        /// fixes the action type to Validation, which is passed to every missing-input error below.
        /// </summary>
        internal CreateDocumentValidationAction(IOrchestratorService service) : base(service, DocumentActionType.Validation)
        {
        }

        /// <summary>
        /// Used when the activity is created without an explicit service, falling back to a new
        /// OrchestratorService.
        /// </summary>
        public CreateDocumentValidationAction()
            : this(new OrchestratorService())
        {
        }

        protected override async Task<object> OnExecuteAsync(IOrchestratorClient orchestratorClient, AsyncCodeActivityContext context, CancellationToken ct)
        {
            // Fails fast on a missing PDF library license before any input is read or any network
            // call is made.
            Check.Condition(PdfLicenseManager.HasValidLicense(), "PDF Library should have a valid license");
            var telemetryService = TelemetryService.GetInstance(context);
            // Started before input reading, so the reported time covers validation, uploads and
            // task creation; it is stopped only on the success path.
            var stopwatch = System.Diagnostics.Stopwatch.StartNew();

            // Each required input is read with its own error message, so a missing one throws
            // before any Orchestrator call.
            var actionTitle = ActionTitle.Get(context, UiPath_IntelligentOCR_Activities.DocumentActionMissingActionTitleException, DocumentActionType);
            var priority = ActionPriority.Get(context);
            var actionCatalog = ActionCatalog.Get(context);
            var bucketName = BucketName.Get(context, UiPath_IntelligentOCR_Activities.DocumentActionMissingBucketNameException, DocumentActionType);
            var bucketFolderPath = BucketFolderPath.Get(context, UiPath_IntelligentOCR_Activities.DocumentActionMissingBucketFolderPathException, DocumentActionType);
            var originalFilePath = DocumentPath.GetPath(context, UiPath_IntelligentOCR_Activities.DocumentActionMissingOriginalFilePathException, DocumentActionType);
            var documentText = DocumentText.Get(context, UiPath_IntelligentOCR_Activities.DocumentActionMissingDigitizationException, DocumentActionType);
            var document = DocumentObjectModel.Get(context, UiPath_IntelligentOCR_Activities.DocumentActionMissingDigitizationException, DocumentActionType);
            var taxonomy = Taxonomy.Get(context, UiPath_IntelligentOCR_Activities.DocumentActionMissingTaxonomyException, DocumentActionType);
            // For example, "C:\docs\invoice.pdf" gives "invoice", which keys the extraction
            // results and the encoded document.
            var fileName = Path.GetFileNameWithoutExtension(originalFilePath);

            var tokenizedDoc = DocumentMapper.Map(document);
            var automaticExtractionResult = AutomaticExtractionResults.GetValueOrEmpty(fileName, context);
            // Null payloads count as none; this flag decides both whether the payload blob is
            // uploaded and whether its path is put in the task data.
            var anyExtractorPayloads = automaticExtractionResult.ExtractorPayloads?.Any() ?? false;
            var automaticExtractedData = ResultsMapper.Map(automaticExtractionResult);
            // Rejects results whose bounds do not match the tokenized document before anything is
            // uploaded, so a mismatch leaves the bucket untouched.
            if (!DataValidator.AreResultsBoundsMatching(automaticExtractedData, tokenizedDoc))
            {
                throw new InvalidOperationException(UiPath_IntelligentOCR_Activities.AutomaticExtractionResultDomMismatch);
            }

            // Only HTTP failures from this block are converted to Orchestrator exceptions; the
            // checks above throw their own exceptions unchanged.
            try
            {
                var bucketId = await orchestratorClient.GetBucketIdByNameAsync(bucketName, ct);
                // An unknown bucket name yields no id, and this is reported as an argument error
                // naming the bucket.
                if (!bucketId.HasValue)
                {
                    throw new ArgumentException(string.Format(UiPath_IntelligentOCR_Activities.InvalidBucketName, bucketName));
                }

                // Each component gets a plain path and a zip-renamed blob key; the key is used for
                // write URIs and task data, while the plain path is passed to Upload.
                var pathBuilder = GetBucketFileNamer(bucketFolderPath);
                var documentPath = pathBuilder.GetDocumentBucketPath(originalFilePath);
                var documentPathBlob = FileSystemUtils.RenameToZip(documentPath);
                var encodedDocumentPath = pathBuilder.GetEncodedDocumentBucketPath();
                var encodedDocumentPathBlob = FileSystemUtils.RenameToZip(encodedDocumentPath);
                var textPath = pathBuilder.GetTextBucketPath();
                var textPathBlob = FileSystemUtils.RenameToZip(textPath);
                var domPath = pathBuilder.GetDomBucketPath();
                var domPathBlob = FileSystemUtils.RenameToZip(domPath);
                var taxonomyPath = pathBuilder.GetTaxonomyBucketPath();
                var taxonomyPathBlob = FileSystemUtils.RenameToZip(taxonomyPath);
                var inputResultsPath = pathBuilder.GetInputResultsBucketPath();
                var inputResultsPathBlob = FileSystemUtils.RenameToZip(inputResultsPath);
                // The output results path gets no write URI here; it is only recorded in the task
                // data as the place for validated results.
                var outputResultsPath = pathBuilder.GetOutputResultsBucketPath();
                var outputResultsPathBlob = FileSystemUtils.RenameToZip(outputResultsPath);
                var extractorPayloadsPath = pathBuilder.GetExtractorPayloadsBucketPath();
                var extractorPayloadsPathBlob = FileSystemUtils.RenameToZip(extractorPayloadsPath);

                // The array order fixes the indices used below: 0 document, 1 encoded document, 2
                // text, 3 DOM, 4 taxonomy, 5 input results, 6 extractor payloads. The payload URI
                // is requested even when there are no payloads.
                var documentComponentTasks = await Task.WhenAll(new[] {
                        orchestratorClient.GetWriteUriByKeyAsync(bucketId.Value, documentPathBlob, cancellationToken: ct),
                        orchestratorClient.GetWriteUriByKeyAsync(bucketId.Value, encodedDocumentPathBlob, cancellationToken: ct),
                        orchestratorClient.GetWriteUriByKeyAsync(bucketId.Value, textPathBlob, cancellationToken: ct),
                        orchestratorClient.GetWriteUriByKeyAsync(bucketId.Value, domPathBlob, cancellationToken: ct),
                        orchestratorClient.GetWriteUriByKeyAsync(bucketId.Value, taxonomyPathBlob, cancellationToken: ct),
                        orchestratorClient.GetWriteUriByKeyAsync(bucketId.Value, inputResultsPathBlob, cancellationToken: ct),
                        orchestratorClient.GetWriteUriByKeyAsync(bucketId.Value, extractorPayloadsPathBlob, cancellationToken: ct)
                });

                // Declared outside the try block so the finally block can dispose it even if
                // encoding or an upload fails.
                Stream documentStream = null;
                var documentUploadTasks = new List<Task>();
                try
                {
                    documentStream = GetFileStream(originalFilePath);

                    // Receives the same open stream that is uploaded as the original document
                    // below.
                    var encodedDocument = await GenerateEncodedDocument(fileName, originalFilePath, documentStream, documentText, document, ct);

                    documentUploadTasks.Add(
                            new CompressedBlobFileAccess(documentComponentTasks[0]).Upload(bucketId.Value, documentPath, documentStream));
                    documentUploadTasks.Add(
                        new CompressedBlobFileAccess(documentComponentTasks[1]).Upload(bucketId.Value, encodedDocumentPath, encodedDocument));
                    documentUploadTasks.Add(
                        new CompressedBlobFileAccess(documentComponentTasks[2]).Upload(bucketId.Value, textPath, documentText));
                    documentUploadTasks.Add(
                        new CompressedBlobFileAccess(documentComponentTasks[3]).Upload(bucketId.Value, domPath, document));
                    documentUploadTasks.Add(
                        new CompressedBlobFileAccess(documentComponentTasks[4]).Upload(bucketId.Value, taxonomyPath, taxonomy));
                    documentUploadTasks.Add(
                        new CompressedBlobFileAccess(documentComponentTasks[5]).Upload(bucketId.Value, inputResultsPath, WithoutPayload(automaticExtractionResult)));

                    if (anyExtractorPayloads)
                    {
                        documentUploadTasks.Add(
                        new CompressedBlobFileAccess(documentComponentTasks[6]).Upload(bucketId.Value, extractorPayloadsPath, automaticExtractionResult.ExtractorPayloads));
                    }

                    // All uploads are awaited here, before the stream is disposed in the finally
                    // block and before the task is created, so the task never points at blobs that
                    // are still being written.
                    await Task.WhenAll(documentUploadTasks);
                }
                finally
                {
                    documentStream?.Dispose();
                }

                // The task data carries the bucket, the document id and every blob key.
                // ExtractorPayloadsPath is an empty string when nothing was uploaded for it.
                var createTaskRequest = new TaskCreateRequest()
                {
                    Title = actionTitle,
                    Priority = (TaskCreateRequestPriority)priority,
                    TaskCatalogName = actionCatalog,
                    Type = TaskCreateRequestType.ExternalTask,
                    Data = new OrchestratorDocumentValidationData()
                    {
                        Version = "1.2",

                        BucketId = bucketId.Value,
                        BucketName = bucketName,
                        DocumentId = automaticExtractedData.DocumentId,

                        DocumentPath = documentPathBlob,
                        EncodedDocumentPath = encodedDocumentPathBlob,
                        TextPath = textPathBlob,
                        DocumentObjectModelPath = domPathBlob,
                        TaxonomyPath = taxonomyPathBlob,
                        AutomaticExtractionResultsPath = inputResultsPathBlob,
                        ValidatedExtractionResultsPath = outputResultsPathBlob,
                        ExtractorPayloadsPath = anyExtractorPayloads ? extractorPayloadsPathBlob : string.Empty,
                    }
                };
                // Created only after every upload has completed; its result is what the activity
                // returns.
                var orchestratorTask = await orchestratorClient.CreateTaskAsync(createTaskRequest, ct);


                stopwatch.Stop();
                // Reports zero fields when there is no results document, along with the page count
                // and the elapsed milliseconds.
                CreateDocumentValidationActionTelemetryService.TrackTelemetry(telemetryService,
                    automaticExtractionResult.ResultsDocument?.Fields.Length ?? 0,
                    tokenizedDoc.Pages.Length, stopwatch.ElapsedMilliseconds);

                return orchestratorTask;
            }
            catch (HttpOperationException orchestratorException)
            {
                // Converted so that callers see a single Orchestrator exception type for service
                // failures.
                throw orchestratorException.ToOrchestratorException();
            }
            catch (HttpRequestException orchestratorException)
            {
                // Covers transport-level failures such as an unreachable server, using the same
                // conversion as above.
                throw orchestratorException.ToOrchestratorException();
            }
        }

        /// <summary>
        /// Opens the original file read-only; the caller owns the stream and disposes it.
        /// </summary>
        protected override Stream GetFileStream(string documentPath)
        {
            return new FileStream(documentPath, FileMode.Open, FileAccess.Read);
        }

        /// <summary>
        /// Maps a returned task data DTO and a folder path into the validation-specific action data
        /// type.
        /// </summary>
        protected override DocumentValidationActionData GetActionData(TaskDataDto taskDataDto, string folderPath)
        {
            return DocumentValidationActionData.FromDto(taskDataDto, folderPath);
        }

        /// <summary>
        /// Copies only the document id, results document and results version; all other properties,
        /// including ExtractorPayloads, keep their defaults.
        /// </summary>
        private static ExtractionResult WithoutPayload(ExtractionResult result)
        {
            return new ExtractionResult()
            {
                DocumentId = result.DocumentId,
                ResultsDocument = result.ResultsDocument,
                ResultsVersion = result.ResultsVersion
            };
        }
    }
}
