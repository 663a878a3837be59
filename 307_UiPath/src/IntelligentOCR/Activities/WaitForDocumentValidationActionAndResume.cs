/*
 * Resumes a workflow once a document validation action is completed and turns that action's stored
 * artifacts into the activity's outputs. GetDocumentActionData and HandleCompletedTask override
 * members of the base class. HandleCompletedTask reads the storage bucket and artifact paths from
 * the action data and starts every download at once. It then attaches extractor payloads to the
 * results, deletes the stored files if asked to, and records telemetry. Outputs are assigned
 * later, in the returned delegate, which also raises the rejection reason when the document was
 * reported as an exception, subject to continueOnError.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Rest;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.DocumentProcessing.Contracts.Results;
using UiPath.DocumentProcessing.Contracts.Taxonomy;
using UiPath.IntelligentOCR.Activities.Actions.Metrics;
using UiPath.IntelligentOCR.Activities.Actions.Model;
using UiPath.IntelligentOCR.Activities.Actions.Utils;
using UiPath.DocumentUnderstanding.Contracts;
using UiPath.DocumentUnderstanding.Persistence;
using UiPath.DocumentUnderstanding.Persistence.Extensions;
using UiPath.DocumentUnderstanding.Persistence.Models;
using UiPath.IntelligentOCR.Activities.Properties;
using UiPath.TorvaVio.Telemetry;
using UiPath.TorvaVio.Utils;
using System.Diagnostics;
using CompressedFileAccess = UiPath.DocumentUnderstanding.Persistence.Models.CompressedBlobFileAccess;


namespace UiPath.IntelligentOCR.Activities
{
    [LocalizedDisplayName(nameof(Properties.UiPath_IntelligentOCR_Activities.WaitForDocumentValidationActionAndResumeActivityName))]
    [LocalizedDescription(nameof(Properties.UiPath_IntelligentOCR_Activities.WaitForDocumentValidationActionAndResumeDescription))]
    [UiPath.Activities.Contracts.Persistence.PersistentActivity]
    public class WaitForDocumentValidationActionAndResume : BaseWaitForDocumentActionAndResume<DocumentValidationActionData>
    {
        [LocalizedDisplayName(nameof(Properties.UiPath_IntelligentOCR_Activities.AutomaticExtractionResultsDisplayName))]
        [LocalizedDescription(nameof(Properties.UiPath_IntelligentOCR_Activities.WaitForDocumentValidationActionAndResume_AutomaticExtractionResultsDescription))]
        [LocalizedCategory(nameof(Properties.UiPath_IntelligentOCR_Activities.DocumentValidationDataOutput))]
        public OutArgument<ExtractionResult> AutomaticExtractionResults { get; set; }

        [LocalizedDisplayName(nameof(Properties.UiPath_IntelligentOCR_Activities.ValidatedExtractionResultsDisplayName))]
        [LocalizedDescription(nameof(Properties.UiPath_IntelligentOCR_Activities.WaitForDocumentValidationActionAndResume_ValidatedExtractionResultsDescription))]
        [LocalizedCategory(nameof(Properties.UiPath_IntelligentOCR_Activities.DocumentValidationDataOutput))]
        public OutArgument<ExtractionResult> ValidatedExtractionResults { get; set; }

        /// <summary>
        /// Lets a caller supply its own IOrchestratorService; the public constructor passes a new
        /// OrchestratorService.
        /// </summary>
        internal WaitForDocumentValidationActionAndResume(IOrchestratorService service)
            : base(service, DocumentActionType.Validation)
        {
        }

        public WaitForDocumentValidationActionAndResume()
            : this(new OrchestratorService())
        {
        }        

        protected override DocumentValidationActionData GetDocumentActionData(TaskDataDto taskDataDto, string folderPath)
        {
            return DocumentValidationActionData.FromDto(taskDataDto, folderPath);
        }

        protected override async Task<Action<NativeActivityContext>> HandleCompletedTask(ITelemetryService telemetryService, 
            DocumentValidationActionData actionData, string localFolderPath, IOrchestratorClient orchestratorClient, bool continueOnError, CancellationToken cancellationToken)
        {
            var stopWatch = Stopwatch.StartNew();
            // The action payload is a JObject converted to DocumentValidationData, which holds the
            // storage paths of every artifact used below.
            var data = (actionData.Data as JObject).ToObject<DocumentValidationData>();
            var bucketId = await GetBucketId(data, orchestratorClient, cancellationToken);

            // Starts as a completed task holding null, so the WhenAll and the DocumentPath output
            // work unchanged when no local folder is given; DocumentPath then ends up null.
            var downloadTask = Task.FromResult<string>(null);

            if (!string.IsNullOrWhiteSpace(localFolderPath))
            {
                // A read URI for the stored document is fetched only when a local folder is given.
                // The download-and-unpack into that folder then starts, and its string result
                // becomes DocumentPath.
                var compressedBlobFileAccess = new CompressedFileAccess(
                    await orchestratorClient.GetReadUriByKeyAsync(bucketId, data.DocumentPath, null, cancellationToken));

                downloadTask =
                    compressedBlobFileAccess.DownloadAndUnpack(bucketId, data.DocumentPath, localFolderPath);
            }

            // Rejection details mark the document as reported as an exception. That suppresses the
            // validated results and raises an error when the outputs are set.
            var isExceptionReported = data.DocumentRejectionDetails != null;

            // Each download starts here and is not awaited yet, so all artifacts transfer
            // concurrently. The first argument tells the client whether the matching output
            // argument is bound to an expression.
            var domDownload = orchestratorClient.Download<Document>(
                () => DocumentObjectModel.Expression != null,
                    data.DocumentObjectModelPath, bucketId, nameof(DocumentObjectModel));

            var textDownload = orchestratorClient.DownloadString(
                () => DocumentText.Expression != null,
                data.TextPath, bucketId, nameof(DocumentText));

            var taxonomyDownload = orchestratorClient.Download<DocumentTaxonomy>(
                    () => Taxonomy.Expression != null,
                    data.TaxonomyPath, bucketId, nameof(Taxonomy));

            // Because && binds tighter than ||, payloads are wanted when the path is set and
            // either the validated output is bound on a non-rejected document or the automatic
            // output is bound. For a rejected document with only ValidatedExtractionResults bound,
            // this gives (false && true) || false = false. An empty array is passed as the
            // fallback value.
            var extractorPayloadsDownload = orchestratorClient.Download<ExtractorPayload[]>(
                () => !string.IsNullOrWhiteSpace(data.ExtractorPayloadsPath) &&
                        (!isExceptionReported && ValidatedExtractionResults.Expression != null || AutomaticExtractionResults.Expression != null), 
                data.ExtractorPayloadsPath,
                bucketId,
                "ExtractorPayloads",
                Array.Empty<ExtractorPayload>());

            var automaticResultsDownload = orchestratorClient.Download<ExtractionResult>(
                () => AutomaticExtractionResults.Expression != null, data.AutomaticExtractionResultsPath, bucketId,
                nameof(AutomaticExtractionResults));

            // A rejected document has no validated results to fetch, so this is a completed null
            // task and the output ends up null.
            var validatedResultsDownload = isExceptionReported ? Task.FromResult<ExtractionResult>(null) : orchestratorClient.Download<ExtractionResult>(
                () => ValidatedExtractionResults.Expression != null, data.ValidatedExtractionResultsPath, bucketId,
                nameof(ValidatedExtractionResults));

            // After this wait, every .Result below reads a finished task without blocking. A
            // failed download surfaces here as an exception.
            await Task.WhenAll(downloadTask, domDownload, textDownload, taxonomyDownload, extractorPayloadsDownload, automaticResultsDownload,
                validatedResultsDownload);

            var payloads = extractorPayloadsDownload.Result;
            var automaticExtractionResults = automaticResultsDownload.Result;
            // Payloads are attached only to results that were downloaded and are dropped when the
            // result is null.
            if (automaticExtractionResults != null)
                automaticExtractionResults.ExtractorPayloads = payloads;

            var validatedExtractionResults = validatedResultsDownload.Result;
            // The validated results receive SerializationUtils.Clone of the payloads, while the
            // automatic results get the downloaded array itself.
            if (validatedExtractionResults != null)
                validatedExtractionResults.ExtractorPayloads = SerializationUtils.Clone(payloads);

            // Deletion runs only after every download has finished, so the files are read before
            // they may be removed.
            await HandleFileRemovalIfNeeded(bucketId, data, orchestratorClient, cancellationToken);

            stopWatch.Stop();
            // Counts fall back to 0 when the automatic results or the DOM are null. The boolean
            // flags record which downloads produced a value.
            WaitForDocumentValidationActionTelemetryService.TrackTelemetry(telemetryService, 
                automaticExtractionResults?.ResultsDocument.Fields.Length ?? 0,
                domDownload.Result?.Pages.Length ?? 0, 
                isExceptionReported,
                RemoveDataFromStorage,
                downloadTask.Result != null,
                textDownload.Result != null,
                domDownload.Result != null,
                taxonomyDownload.Result != null,
                automaticExtractionResults != null,
                validatedExtractionResults != null,                
                payloads != null, 
                stopWatch.ElapsedMilliseconds);

            // The delegate assigns all outputs on the completion context, including a null
            // DocumentPath when no local folder was given.
            return endContext =>
            {
                try
                {
                    DocumentPath.Set(endContext, downloadTask.Result);
                    DocumentObjectModel.Set(endContext, domDownload.Result);
                    DocumentText.Set(endContext, textDownload.Result);
                    Taxonomy.Set(endContext, taxonomyDownload.Result);
                    AutomaticExtractionResults.Set(endContext, automaticExtractionResults);
                    ValidatedExtractionResults.Set(endContext, validatedExtractionResults);
                    actionData.TaskUrl = GetTaskUrl(endContext, actionData.Id);
                    WaitItemDataObject.Set(endContext, actionData);
                    ActionOutput.Set(endContext, actionData);

                    // This is thrown after all outputs are set and is then caught by the generic
                    // handler below. With continueOnError, the rejection is only traced and the
                    // workflow continues with those outputs.
                    if (isExceptionReported) throw new Exception(string.Format(Activities.Properties.UiPath_IntelligentOCR_Activities.ReportedException, data.DocumentRejectionDetails.Reason));
                }
                catch (HttpOperationException e)
                {
                    Trace.TraceError(e.ToString());
                    if (continueOnError == false)
                    {
                        throw e.ToOrchestratorException();
                    }
                }
                catch (HttpRequestException e)
                {
                    Trace.TraceError(e.ToString());

                    if (continueOnError == false)
                    {
                        throw e.ToOrchestratorException();
                    }
                }
                catch (Exception e)
                {
                    Trace.TraceError("Failed to set results. Error is: {0}", e);

                    // A bare throw keeps the original stack trace.
                    if (continueOnError == false)
                        throw;
                }
            };
        }

        private async Task HandleFileRemovalIfNeeded(long bucketId, DocumentValidationData data, IOrchestratorClient orchestratorClient,
            CancellationToken ct)
        {
            // When RemoveDataFromStorage is off, nothing is deleted. Otherwise seven fixed
            // artifacts are removed, including the encoded document, which is never downloaded
            // here.
            if (!RemoveDataFromStorage)
                return;
            var deleteTasks = new List<Task>
            {
                orchestratorClient.DeleteFileByKeyAsync(bucketId, data.DocumentPath, ct),
                orchestratorClient.DeleteFileByKeyAsync(bucketId, data.EncodedDocumentPath, ct),
                orchestratorClient.DeleteFileByKeyAsync(bucketId, data.DocumentObjectModelPath, ct),
                orchestratorClient.DeleteFileByKeyAsync(bucketId, data.TextPath, ct),
                orchestratorClient.DeleteFileByKeyAsync(bucketId, data.TaxonomyPath, ct),
                orchestratorClient.DeleteFileByKeyAsync(bucketId, data.AutomaticExtractionResultsPath, ct),
                orchestratorClient.DeleteFileByKeyAsync(bucketId, data.ValidatedExtractionResultsPath, ct)
            };
            // The payloads file is deleted only when its path is set, matching the condition used
            // for its download.
            if (!string.IsNullOrWhiteSpace(data.ExtractorPayloadsPath))
                deleteTasks.Add(orchestratorClient.DeleteFileByKeyAsync(bucketId, data.ExtractorPayloadsPath, ct));
            // All deletions run concurrently. If any fails, the awaited WhenAll throws after all
            // have finished, and the exception leaves HandleCompletedTask before telemetry is
            // tracked.
            await Task.WhenAll(deleteTasks);
        }
    }
}
