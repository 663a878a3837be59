/*
 * Creates a document classification task in Orchestrator, first uploading the document and its
 * digitization artifacts to a storage bucket. OnExecuteAsync reads and checks the inputs and
 * resolves the bucket id. It then derives the bucket paths, requests write URIs for six of them at
 * once, uploads six compressed blobs at once, and creates a task whose data points at the
 * zip-renamed paths. HTTP failures from these calls are rethrown as Orchestrator exceptions.
 * GetFileStream and GetActionData are overrides supplied to the base activity.
 */
using System.Activities;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.DocumentProcessing.Contracts.Results;
using UiPath.DocumentProcessing.Contracts.Taxonomy;
using UiPath.DocumentUnderstanding.Contracts;
using UiPath.DocumentUnderstanding.Persistence;
using UiPath.IntelligentOCR.Activities.Actions.Metrics;
using UiPath.IntelligentOCR.Activities.Actions.Model;
using UiPath.IntelligentOCR.Activities.Utils;
using UiPath.TorvaVio.PDF;
using UiPath.TorvaVio.Telemetry;
using UiPath.TorvaVio.Utils;
using System.Diagnostics;
using UiPath.IntelligentOCR.Activities.Actions.Utils;
using UiPath.IntelligentOCR.Activities.Properties;
using Microsoft.Rest;
using UiPath.DocumentUnderstanding.Persistence.Extensions;
using UiPath.DocumentUnderstanding.Persistence.Models;
using UiPath.TorvaVio.Utils.FileSystem;

namespace UiPath.IntelligentOCR.Activities
{
    /// <summary>
    /// Activity that hands a digitized document to human classification through an Orchestrator
    /// task, passing the Classification action type to its base.
    /// </summary>
    [LocalizedDisplayName(nameof(UiPath_IntelligentOCR_Activities.CreateDocumentClassificationActionActivityName))]
    [LocalizedDescription(nameof(UiPath_IntelligentOCR_Activities.CreateDocumentClassificationActionDescription))]
    public class CreateDocumentClassificationAction : BaseCreateDocumentAction<DocumentClassificationActionData>
    {
        /// <summary>
        /// Optional input; a null value becomes an empty array, so an empty results file is still
        /// uploaded and telemetry records a count of zero.
        /// </summary>
        [LocalizedCategory(nameof(UiPath_IntelligentOCR_Activities.DocumentClassificationDataInput))]
        [LocalizedDisplayName(nameof(UiPath_IntelligentOCR_Activities.AutomaticClassificationResultsDisplayName))]
        [LocalizedDescription(nameof(UiPath_IntelligentOCR_Activities.AutomaticClassificationResultsDescription))]
        public InArgument<ClassificationResult[]> AutomaticClassificationResults { get; set; }
        
        /// <summary>
        /// Accepts the Orchestrator service from the caller, so a different implementation can be
        /// supplied instead of the default one.
        /// </summary>
        internal CreateDocumentClassificationAction(IOrchestratorService service) : base(service,DocumentActionType.Classification)
        {
        }

        /// <summary>
        /// Default construction wires in a new OrchestratorService.
        /// </summary>
        public CreateDocumentClassificationAction() : this(new OrchestratorService())
        {
        }

        /// <summary>
        /// Returns the TaskDataDto from CreateTaskAsync, typed as object.
        /// </summary>
        protected override async Task<object> OnExecuteAsync(IOrchestratorClient orchestratorClient, AsyncCodeActivityContext context, CancellationToken ct)
        {
            // Runs before any input is read or any network call is made, so an unlicensed PDF
            // library stops execution first.
            Check.Condition(PdfLicenseManager.HasValidLicense(), "PDF Library should have a valid license");
            var telemetryService = TelemetryService.GetInstance(context);
            // Stopped only on the success path, so the elapsed time sent to telemetry covers
            // everything up to task creation.
            var timer = Stopwatch.StartNew();
            #region Validations

            // Required inputs are read with their own missing-value message and the action type;
            // priority and catalog are read without one.
            var actionTitle = ActionTitle.Get(context, UiPath_IntelligentOCR_Activities.DocumentActionMissingActionTitleException, DocumentActionType);
            var priority = ActionPriority.Get(context);
            var catalog = ActionCatalog.Get(context);
            var bucketName = BucketName.Get(context, UiPath_IntelligentOCR_Activities.DocumentActionMissingBucketNameException, DocumentActionType);
            var bucketFolderPath = BucketFolderPath.Get(context, UiPath_IntelligentOCR_Activities.DocumentActionMissingBucketFolderPathException, DocumentActionType);
            var documentPath = DocumentPath.GetPath(context, UiPath_IntelligentOCR_Activities.DocumentActionMissingOriginalFilePathException, DocumentActionType);
            var documentText = DocumentText.Get(context, UiPath_IntelligentOCR_Activities.DocumentActionMissingDigitizationException, DocumentActionType);
            var documentObjectModel = DocumentObjectModel.Get(context, UiPath_IntelligentOCR_Activities.DocumentActionMissingDigitizationException, DocumentActionType);
            var taxonomy = Taxonomy.Get(context, UiPath_IntelligentOCR_Activities.DocumentActionMissingTaxonomyException, DocumentActionType);

            // The document id is the file name without its extension, e.g. C:\docs\invoice.pdf
            // gives invoice.
            var resultsDocumentId = Path.GetFileNameWithoutExtension(documentPath);
            var automaticClassificationResults = AutomaticClassificationResults.Get(context) ?? new ClassificationResult[] { };
            #endregion

            try
            {
                // A bucket name that resolves to no id raises an ArgumentException naming the
                // bucket, before any path or upload work.
                var bucketId = await orchestratorClient.GetBucketIdByNameAsync(bucketName, ct);
                if (!bucketId.HasValue)
                    throw new System.ArgumentException(string.Format(UiPath_IntelligentOCR_Activities.InvalidBucketName, bucketName));

                // Each bucket path below is derived from this namer, so all artifacts share the
                // configured folder.
                var bucketFileNamer = GetBucketFileNamer(bucketFolderPath);

                var documentBucketPath = bucketFileNamer.GetDocumentBucketPath(documentPath);
                // Each artifact has two paths: the zip-renamed one is used for the write URI and
                // the task data, while the plain one is passed to Upload.
                var zippedDocumentBucketPath = FileSystemUtils.RenameToZip(documentBucketPath);
                
                var encodedDocumentBucketPath = bucketFileNamer.GetEncodedDocumentBucketPath();
                var zippedEncodedDocumentBucketPath = FileSystemUtils.RenameToZip(encodedDocumentBucketPath);

                var textBucketPath = bucketFileNamer.GetTextBucketPath();
                var zippedTextBucketPath = FileSystemUtils.RenameToZip(textBucketPath);
                
                var domBucketPath = bucketFileNamer.GetDomBucketPath();
                var zippedDomBucketPath = FileSystemUtils.RenameToZip(domBucketPath);
                
                var taxonomyBucketPath = bucketFileNamer.GetTaxonomyBucketPath();
                var zippedTaxonomyBucketPath = FileSystemUtils.RenameToZip(taxonomyBucketPath);

                var resultsInputBucketPath = bucketFileNamer.GetInputResultsBucketPath();
                var zippedResultsInputBucketPath = FileSystemUtils.RenameToZip(resultsInputBucketPath);
                var resultsOutputBucketPath = bucketFileNamer.GetOutputResultsBucketPath();
                // The output path is overwritten with its zipped form; no write URI is requested
                // for it here, and it only goes into the task data.
                resultsOutputBucketPath = FileSystemUtils.RenameToZip(resultsOutputBucketPath);

                // These calls are started without awaiting, so all six URI requests run
                // concurrently and are awaited together below.
                var documentUri = orchestratorClient.GetWriteUriByKeyAsync(bucketId.Value, zippedDocumentBucketPath, null, ct);
                var encodedDocumentUri = orchestratorClient.GetWriteUriByKeyAsync(bucketId.Value, zippedEncodedDocumentBucketPath, null, ct);
                var textUri = orchestratorClient.GetWriteUriByKeyAsync(bucketId.Value, zippedTextBucketPath, null, ct);
                var domUri = orchestratorClient.GetWriteUriByKeyAsync(bucketId.Value, zippedDomBucketPath, null, ct);
                var taxonomyUri = orchestratorClient.GetWriteUriByKeyAsync(bucketId.Value, zippedTaxonomyBucketPath, null, ct);
                var resultsInputUri = orchestratorClient.GetWriteUriByKeyAsync(bucketId.Value, zippedResultsInputBucketPath, null, ct);
                await Task.WhenAll(documentUri, encodedDocumentUri, textUri, domUri, taxonomyUri, resultsInputUri);

                // The stream is disposed only after every upload finishes, because both the
                // encoding step and the document upload use it.
                using (Stream documentStream = GetFileStream(documentPath))
                {
                    var encodedDocumentText = await GenerateEncodedDocument(resultsDocumentId, documentPath, documentStream, documentText, documentObjectModel, ct);
                    var tasks = new List<Task>();
                    // Reading Result does not block here, since Task.WhenAll above has already
                    // completed each URI task.
                    tasks.Add(new CompressedBlobFileAccess(documentUri.Result).Upload(bucketId.Value, documentBucketPath, documentStream));
                    tasks.Add(new CompressedBlobFileAccess(encodedDocumentUri.Result).Upload(bucketId.Value, encodedDocumentBucketPath, encodedDocumentText));
                    tasks.Add(new CompressedBlobFileAccess(textUri.Result).Upload(bucketId.Value, textBucketPath, documentText));
                    tasks.Add(new CompressedBlobFileAccess(domUri.Result).Upload(bucketId.Value, domBucketPath, documentObjectModel));
                    tasks.Add(new CompressedBlobFileAccess(taxonomyUri.Result).Upload(bucketId.Value, taxonomyBucketPath, taxonomy));
                    tasks.Add(new CompressedBlobFileAccess(resultsInputUri.Result).Upload(bucketId.Value, resultsInputBucketPath, automaticClassificationResults));
                    // All six uploads run concurrently; the task is created only once every upload
                    // has succeeded.
                    await Task.WhenAll(tasks);
                }

                // Priority is cast from the input value to the request enum, and each path in Data
                // is the zipped form used when requesting the write URIs.
                var taskCreateRequest = new TaskCreateRequest
                {
                    Title = actionTitle,
                    Priority = (TaskCreateRequestPriority)priority,
                    TaskCatalogName = catalog,
                    Type = TaskCreateRequestType.DocumentClassificationTask,
                    Data = new DocumentClassificationData
                    {
                        Version = "1.1",
                        BucketId = bucketId.Value,
                        BucketName = bucketName,
                        DocumentId = resultsDocumentId,
                        DocumentPath = zippedDocumentBucketPath,
                        EncodedDocumentPath = zippedEncodedDocumentBucketPath,
                        TextPath = zippedTextBucketPath,
                        DocumentObjectModelPath = zippedDomBucketPath,
                        TaxonomyPath = zippedTaxonomyBucketPath,
                        AutomaticClassificationResultsPath = zippedResultsInputBucketPath,
                        ValidatedClassificationResultsPath = resultsOutputBucketPath
                    }
                };
                var taskDataDto = await orchestratorClient.CreateTaskAsync(taskCreateRequest, ct);
                
                timer.Stop();
                // Reports the number of automatic results, the page count from the object model
                // and the elapsed milliseconds.
                CreateDocumentClassificationActionTelemetryService.TrackTelemetry(telemetryService, automaticClassificationResults.Length, documentObjectModel.Pages.Length, timer.ElapsedMilliseconds);
                return taskDataDto;
            }
            catch (HttpOperationException e)
            {
                // Both HTTP exception types are converted the same way, so callers see one
                // Orchestrator exception type for failed requests.
                throw e.ToOrchestratorException();
            }
            catch(HttpRequestException e)
            {
                throw e.ToOrchestratorException();
            }
        }

        protected override Stream GetFileStream(string documentPath)
        {
             // Opens the original file read-only; FileMode.Open throws if the file does not exist.
             return new FileStream(documentPath, FileMode.Open, FileAccess.Read);
        }

        protected override DocumentClassificationActionData GetActionData(TaskDataDto taskDataDto, string folderPath)
        {
            // Builds the activity's action data from the created task and the given folder path.
            return DocumentClassificationActionData.FromDto(taskDataDto, folderPath);
        }
    }
}
