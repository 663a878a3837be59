/*
 * Resumes a workflow once an Orchestrator document classification action is completed.
 * HandleCompletedTask reads the stored classification data and resolves the bucket. It then
 * downloads the document, object model, text, taxonomy and both result sets in parallel and
 * optionally deletes the stored files. Telemetry is recorded before the returned delegate sets the
 * outputs on the workflow context. A rejection recorded on the document is turned into an
 * exception inside that delegate, after the outputs have been set.
 */
using System;
using System.Activities;
using System.Diagnostics;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Rest;
using Newtonsoft.Json.Linq;
using UiPath.Activities.Contracts.Persistence;
using UiPath.DocumentProcessing.Contracts.Results;
using UiPath.DocumentUnderstanding.Contracts;
using UiPath.DocumentUnderstanding.Persistence;
using UiPath.DocumentUnderstanding.Persistence.Extensions;
using UiPath.DocumentUnderstanding.Persistence.Models;
using UiPath.IntelligentOCR.Activities.Actions.Metrics;
using UiPath.IntelligentOCR.Activities.Actions.Model;
using UiPath.IntelligentOCR.Activities.Actions.Utils;
using UiPath.IntelligentOCR.Activities.Properties;
using UiPath.TorvaVio.Telemetry;

namespace UiPath.IntelligentOCR.Activities
{
    /// <summary>
    /// Activity for resuming validate document classification responses sent by Orchestrator.
    /// </summary>
    [PersistentActivity]
    [LocalizedDisplayName(nameof(UiPath_IntelligentOCR_Activities.WaitForDocumentClassificationActionAndResumeActivityName))]
    [LocalizedDescription(nameof(UiPath_IntelligentOCR_Activities.WaitForDocumentClassificationActionAndResumeDescription))]
    public class WaitForDocumentClassificationActionAndResume : BaseWaitForDocumentActionAndResume<DocumentClassificationActionData>
    {
        /// <summary>
        /// The automatic classification results downloaded from storage.
        /// </summary>
        [LocalizedDisplayName(nameof(UiPath_IntelligentOCR_Activities.AutomaticClassificationResultsDisplayName))]
        [LocalizedDescription(nameof(UiPath_IntelligentOCR_Activities.WaitForDocumentClassificationActionAndResume_AutomaticClassificationResultsDescription))]
        [LocalizedCategory(nameof(UiPath_IntelligentOCR_Activities.DocumentClassificationDataOutput))]
        public OutArgument<ClassificationResult[]> AutomaticClassificationResults { get; set; }

        /// <summary>
        /// The validated classification results downloaded from storage.
        /// </summary>
        [LocalizedDisplayName(nameof(UiPath_IntelligentOCR_Activities.ValidatedClassificationResultsDisplayName))]
        [LocalizedDescription(nameof(UiPath_IntelligentOCR_Activities.WaitForDocumentClassificationActionAndResume_ValidatedClassificationResultsDescription))]
        [LocalizedCategory(nameof(UiPath_IntelligentOCR_Activities.DocumentClassificationDataOutput))]
        public OutArgument<ClassificationResult[]> ValidatedClassificationResults { get; set; }

        #region Constructors

        /// <summary>
        /// Takes the orchestrator service as a parameter so it can be supplied from outside, and
        /// fixes the accepted action type to Classification.
        /// </summary>
        internal WaitForDocumentClassificationActionAndResume(IOrchestratorService service)
            : base(service, DocumentActionType.Classification)
        {
        }

        /// <summary>
        /// Designer and runtime entry point, which builds a default OrchestratorService.
        /// </summary>
        public WaitForDocumentClassificationActionAndResume()
            : this(new OrchestratorService())
        {
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Builds the typed classification action data from the task DTO, scoped to the folder path
        /// from the action input.
        /// </summary>
        protected override DocumentClassificationActionData GetDocumentActionData(
            TaskDataDto taskDataDto, 
            string folderPath) 
            => DocumentClassificationActionData.FromDto(taskDataDto, folderPath);

        /// <summary>
        /// Downloads everything for a completed classification and returns the delegate that writes
        /// the outputs. Network work happens here, while output assignment and the rejection error
        /// are left to the delegate on the end context.
        /// </summary>
        protected override async Task<Action<NativeActivityContext>> HandleCompletedTask(
            ITelemetryService telemetryService, 
            DocumentClassificationActionData actionData,
            string localFolderPath, 
            IOrchestratorClient orchestratorClient, 
            bool continueOnError,
            CancellationToken cancellationToken)
        {
            // Measures the whole download and cleanup phase and reports the time to telemetry.
            var stopWatch = Stopwatch.StartNew();
            // The action's Data arrives as JSON and is turned into DocumentClassificationData,
            // which holds the bucket and every storage key used below.
            var data = (actionData.Data as JObject)?.ToObject<DocumentClassificationData>();
            var bucketId = await GetBucketId(data, orchestratorClient, cancellationToken);

            // Starts as a completed task holding null, so WhenAll and the telemetry flag work the
            // same when no local folder was given.
            Task<string> downloadTask = Task.FromResult<string>(null);
            if (!string.IsNullOrWhiteSpace(localFolderPath))
            {
                // The document is read through a read URI for its key and unpacked into the local
                // folder, and the task result becomes the DocumentPath output.
                var compressedData = new CompressedBlobFileAccess(
                    await orchestratorClient.GetReadUriByKeyAsync(bucketId, data.DocumentPath, cancellationToken: cancellationToken));
                downloadTask = compressedData.DownloadAndUnpack(bucketId, data.DocumentPath, localFolderPath);
            }

            // Rejection details mark the document as rejected by the reviewer. In that case
            // validated results are not downloaded and the delegate raises an error.
            var isExceptionReported = data.DocumentRejectionDetails != null;
            // Each download gets a check on whether its output argument is bound, along with the
            // storage key and the output name.
            Task<DocumentProcessing.Contracts.Dom.Document> domDownload = 
                orchestratorClient.Download<DocumentProcessing.Contracts.Dom.Document>(() => DocumentObjectModel.Expression != null, 
                    data.DocumentObjectModelPath, bucketId, nameof(DocumentObjectModel));
            Task<string> textDownload = orchestratorClient.DownloadString(() => DocumentText.Expression != null, data.TextPath, bucketId, nameof(DocumentText));
            Task<DocumentProcessing.Contracts.Taxonomy.DocumentTaxonomy> taxonomyDownload = 
                orchestratorClient.Download<DocumentProcessing.Contracts.Taxonomy.DocumentTaxonomy>(() => Taxonomy.Expression != null, data.TaxonomyPath, bucketId, nameof(Taxonomy));
            Task<ClassificationResult[]> automaticResultsDownload = 
                orchestratorClient.Download<ClassificationResult[]>(() => AutomaticClassificationResults.Expression != null, data.AutomaticClassificationResultsPath, bucketId, nameof(AutomaticClassificationResults));

            // For a rejected document the validated results are a completed null task, so the
            // output and the telemetry count read 0.
            Task<ClassificationResult[]> validatedResultsDownload = isExceptionReported  ? 
                Task.FromResult<ClassificationResult[]>(null) : 
                orchestratorClient.Download<ClassificationResult[]>(() => ValidatedClassificationResults.Expression != null, 
                    data.ValidatedClassificationResultsPath, bucketId, nameof(ValidatedClassificationResults));

            // All downloads must finish before the files can be deleted and before any .Result is
            // read below.
            await Task.WhenAll(
                downloadTask,
                domDownload,
                textDownload,
                taxonomyDownload,
                automaticResultsDownload,
                validatedResultsDownload
            );

            // Removal runs only after every download has completed, so files are never deleted
            // while they are still being read.
            await HandleFileRemovalIfNeeded(bucketId, data, orchestratorClient, cancellationToken);

            stopWatch.Stop();
            // Null results count as zero: for example, 3 automatic results on a rejected document
            // report 3 and 0, and a missing object model reports 0 pages.
            WaitForDocumentClassificationActionTelemetryService.TrackTelemetry(
                telemetryService,
                automaticResultsDownload.Result?.Length ?? 0,
                validatedResultsDownload.Result?.Length ?? 0,
                domDownload.Result?.Pages.Length ?? 0,
                isExceptionReported,
                RemoveDataFromStorage,
                downloadTask.Result != null,
                textDownload.Result != null,
                domDownload.Result != null,
                taxonomyDownload.Result != null,
                automaticResultsDownload.Result != null,
                validatedResultsDownload.Result != null,
                stopWatch.ElapsedMilliseconds);

            // Runs on the end context. All outputs, the task URL and ActionOutput are set first,
            // so they hold their values even when the rejection error follows.
            return endContext =>
            {
                try
                {
                    DocumentPath.Set(endContext, downloadTask.Result);
                    DocumentObjectModel.Set(endContext, domDownload.Result);
                    DocumentText.Set(endContext, textDownload.Result);
                    Taxonomy.Set(endContext, taxonomyDownload.Result);
                    AutomaticClassificationResults.Set(endContext, automaticResultsDownload.Result);
                    ValidatedClassificationResults.Set(endContext, validatedResultsDownload.Result);

                    actionData.TaskUrl = GetTaskUrl(endContext, actionData.Id);
                    WaitItemDataObject.Set(endContext, actionData);
                    ActionOutput.Set(endContext, actionData);

                    // The rejection exception is thrown inside the try, so the general catch below
                    // handles it: it is traced and rethrown, or only traced when continueOnError
                    // is set.
                    if (isExceptionReported)
                    {
                        throw new Exception(
                        string.Format(
                            Properties.UiPath_IntelligentOCR_Activities.ReportedException,
                            data.DocumentRejectionDetails.Reason));
                    }
                }
                catch (Microsoft.Rest.HttpOperationException ex)
                {
                    Trace.TraceError(ex.ToString());
                    // With continueOnError, HTTP failures are only traced. Otherwise they are
                    // converted to an Orchestrator exception.
                    if (!continueOnError)
                    {
                        throw ex.ToOrchestratorException();
                    }
                }
                catch (HttpRequestException ex)
                {
                    Trace.TraceError(ex.ToString());
                    if (!continueOnError)
                    {
                        throw ex.ToOrchestratorException();
                    }
                }
                catch (Exception ex)
                {
                    // Any other failure, including the reported rejection, is traced and rethrown
                    // as it is unless continueOnError is set.
                    Trace.TraceError("Failed to set results. Error is: {0}", ex);
                    if (!continueOnError)
                    {
                        throw;
                    }
                }
            };
        }
        #endregion

        #region Private Methods
        
        /// <summary>
        /// Deletes every stored file for this action when RemoveDataFromStorage is set. This
        /// includes the encoded document, which is never downloaded here.
        /// </summary>
        private async Task HandleFileRemovalIfNeeded(
            long bucketId,
            DocumentClassificationData data,
            IOrchestratorClient orchestratorClient,
            CancellationToken ct)
        {
            if (!RemoveDataFromStorage)
            {
                return;
            }
            // The seven deletions run in parallel, and the method completes only when all have
            // finished.
            await Task.WhenAll(new[]
            {
                orchestratorClient.DeleteFileByKeyAsync(bucketId, data.DocumentPath, ct),
                orchestratorClient.DeleteFileByKeyAsync(bucketId, data.EncodedDocumentPath, ct),
                orchestratorClient.DeleteFileByKeyAsync(bucketId, data.DocumentObjectModelPath, ct),
                orchestratorClient.DeleteFileByKeyAsync(bucketId, data.TextPath, ct),
                orchestratorClient.DeleteFileByKeyAsync(bucketId, data.TaxonomyPath, ct),
                orchestratorClient.DeleteFileByKeyAsync(bucketId, data.AutomaticClassificationResultsPath, ct),
                orchestratorClient.DeleteFileByKeyAsync(bucketId, data.ValidatedClassificationResultsPath, ct)
            });
        }

        #endregion
    }
}
