/*
 * Resumes workflows that wait on a document action in Orchestrator. The generic base reads the
 * action input, checks its type and the local download folder, and fetches the current task data.
 * A completed task goes to the subclass's HandleCompletedTask, while any other status records the
 * pending data in WaitItemDataObject. AsyncNativeActivity runs a Begin/End pair inside a
 * no-persist zone and uses a bookmark so that an operation finishing on another thread re-enters
 * the workflow, and BookmarkResumptionHelper is the workflow extension that performs that
 * resumption through the instance proxy.
 */
using System;
using System.Activities;
using System.Activities.Validation;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.DocumentProcessing.Contracts.Taxonomy;
using UiPath.DocumentUnderstanding.Contracts;
using UiPath.DocumentUnderstanding.Persistence;
using UiPath.IntelligentOCR.Activities.Actions.Model;
using UiPath.IntelligentOCR.Activities.Actions.Utils;
using UiPath.IntelligentOCR.Activities.Properties;
using UiPath.IntelligentOCR.Activities.Utils;

using UiPath.Activities.Contracts.Persistence;
using UiPath.DocumentUnderstanding.Persistence.Models;
using UiPath.DocumentUnderstanding.Persistence.Extensions;

using Microsoft.Rest;
using System.Net.Http;
using System.Collections.Generic;

namespace UiPath.IntelligentOCR.Activities
{
    /// <summary>
    /// Base class for resuming Action Center validation activities.
    /// </summary>
    public abstract class BaseWaitForDocumentActionAndResume<T> : BaseWaitOrchestratorClientAsyncActivity<T>
        where T : DocumentActionData
    {
        #region Args

        /// <summary>
        /// The localized category for the document action validation output data
        /// </summary>
        [LocalizedCategory(nameof(UiPath_IntelligentOCR_Activities.ActionDetails))]
        [LocalizedDisplayName(nameof(UiPath_IntelligentOCR_Activities.ActionInputDisplayName))]
        [LocalizedDescription(nameof(UiPath_IntelligentOCR_Activities.ActionInputDescription))]
        [RequiredArgument]
        public InArgument<T> ActionInput { get; set; }

        /// <summary>
        /// Local directory where the document, Document Object Model file and taxonomy results will be downloaded.
        /// </summary>
        [LocalizedDisplayName(nameof(UiPath_IntelligentOCR_Activities.DownloadDirectoryPathDisplayName))]
        [LocalizedDescription(nameof(UiPath_IntelligentOCR_Activities.DownloadDirectoryPathDescription))]
        [LocalizedCategory(nameof(UiPath_IntelligentOCR_Activities.StorageDetails))]
        public InArgument<string> DownloadFolderPath { get; set; }
        /// <summary>
        /// A boolean flag specifying whether to delete the intermediate data in Orchestrator once the data has been retrieved. If the files are not being removed or cleaned up, the amount of Orchestrator storage used will keep increasing.
        /// </summary>
        [LocalizedDisplayName(nameof(UiPath_IntelligentOCR_Activities.RemoveDataFromStorageDisplayName))]
        [LocalizedDescription(nameof(UiPath_IntelligentOCR_Activities.RemoveDataFromStorageDescription))]
        [LocalizedCategory(nameof(UiPath_IntelligentOCR_Activities.StorageDetails))]
        [RequiredArgument]
        public bool RemoveDataFromStorage { get; set; }
        #endregion

        #region Results

        /// <summary>
        /// Local path where the document has been downloaded.
        /// </summary>
        [LocalizedDisplayName(nameof(UiPath_IntelligentOCR_Activities.DocumentPathDisplayName))]
        [LocalizedDescription(nameof(UiPath_IntelligentOCR_Activities.LocalDocumentPathDescription))]
        public OutArgument<string> DocumentPath { get; set; }

        #region Document Object Model

        /// <summary>
        /// Plain text of the document, which a subclass sets from storage along with the object
        /// model.
        /// </summary>
        [LocalizedDisplayName(nameof(UiPath_IntelligentOCR_Activities.DocumentTextDisplayName))]
        [LocalizedDescription(nameof(UiPath_IntelligentOCR_Activities.DocumentTextDescription))]
        public OutArgument<string> DocumentText { get; set; }

        /// <summary>
        /// The document object model downloaded from storage.
        /// </summary>
        [LocalizedDisplayName(nameof(UiPath_IntelligentOCR_Activities.DocumentObjectModelDisplayName))]
        [LocalizedDescription(nameof(UiPath_IntelligentOCR_Activities.DocumentObjectModelDescription))]
        public OutArgument<Document> DocumentObjectModel { get; set; }

        #endregion

        /// <summary>
        /// The taxonomy downloaded from storage.
        /// </summary>
        [LocalizedDisplayName(nameof(UiPath_IntelligentOCR_Activities.TaxonomyDisplayName))]
        [LocalizedDescription(nameof(UiPath_IntelligentOCR_Activities.WaitForDocumentActionAndResume_TaxonomyDescription))]
        public OutArgument<DocumentTaxonomy> Taxonomy { get; set; }

        /// <summary>
        /// Output data deserialized to the expected <see cref="DocumentActionData" />.
        /// </summary>
        [LocalizedCategory(nameof(UiPath_IntelligentOCR_Activities.ActionOutputCategory))]
        [LocalizedDisplayName(nameof(UiPath_IntelligentOCR_Activities.ActionOutputDisplayName))]
        [LocalizedDescription(nameof(UiPath_IntelligentOCR_Activities.WaitForDocumentActionAndResume_ActionOutputDescription))]
        public OutArgument<T> ActionOutput { get; set; }

        #endregion

        /// <summary>
        /// The only action type this activity accepts, fixed by each subclass through the
        /// constructor and compared with the input's Type at run time.
        /// </summary>
        private readonly DocumentActionType _documentActionType;

        /// <summary>
        /// Subclasses pass the orchestrator service on to the base and pin the action type they
        /// handle, for example Classification.
        /// </summary>
        protected BaseWaitForDocumentActionAndResume(IOrchestratorService service, DocumentActionType documentActionType)
            : base(service)
        {
            this._documentActionType = documentActionType;
        }

        /// <summary>
        /// Adds a design-time check on top of the base metadata: a bound DocumentPath output needs
        /// a download folder, because the document file is only fetched when a folder is given.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // Both conditions must hold to raise the error, so an activity with neither the folder
            // nor the DocumentPath output bound validates cleanly.
            if (DownloadFolderPath == null)
            {
                if (DocumentPath?.Expression != null)
                {
                    metadata.AddValidationError(new ValidationError(Properties.UiPath_IntelligentOCR_Activities.DownloadDirectoryPathNotSetError));
                }
            }
        }

        /// <summary>
        /// Runs the checks in order and then reads the task. Type mismatch and a missing local
        /// folder both throw before the task data is requested. The returned delegate is what
        /// writes outputs on the workflow context once the async part is over.
        /// </summary>
        protected override async Task<Action<NativeActivityContext>> OnExecuteAsync(NativeActivityContext context, bool continueOnError, CancellationToken cancellationToken)
        {
            var telemetryService = TorvaVio.Telemetry.TelemetryService.GetInstance(context);
            // The folder path from the action input scopes both the client and the mapping of the
            // task data in GetDocumentActionData.
            var folderPath = this.GetFromActionInput(context, a => a.FolderPath);
            
            var orchestratorClient = GetOrchestratorClient(context, folderPath, cancellationToken);
            var actionType = this.GetFromActionInput(context, a => a.Type);

            // Stops an input created for another action type, such as an extraction action passed
            // to a classification wait, before any task data is read.
            if (actionType != this._documentActionType)
            {
                throw new ArgumentException(string.Format(
                    Properties.UiPath_IntelligentOCR_Activities.InvalidActionTypeForWaiting,
                    this._documentActionType,
                    actionType));
            }

            var localDirectoryPath = DownloadFolderPath.Get(context);
            // An empty or whitespace path is allowed and only turns off the local document
            // download. A non-empty path must already exist, since it is not created here.
            if (!string.IsNullOrWhiteSpace(localDirectoryPath) && !Directory.Exists(localDirectoryPath))
            {
                throw new ArgumentException(string.Format(
                    Properties.UiPath_IntelligentOCR_Activities.MissingLocalDirectoryPathException,
                    localDirectoryPath));
            }

            var actionData = await TryGetDocumentActionData(context, orchestratorClient, folderPath, cancellationToken);

            // TryGetDocumentActionData throws rather than returning null, so this branch only
            // separates a Completed status from every other status.
            if (actionData?.Status == DocumentActionStatus.Completed)
            {
                return await HandleCompletedTask(telemetryService, actionData, localDirectoryPath, orchestratorClient, continueOnError, cancellationToken);
            }
                       
            // For a task that is not yet completed, the only effect is storing the freshly read
            // action data in WaitItemDataObject, and no outputs are set.
            return endContext => WaitItemDataObject.Set(endContext, actionData);
        }

        /// <summary>
        /// Reads the task id from the action input, fetches the task from Orchestrator and maps it
        /// through the subclass. A null mapping is traced and raised as an OrchestratorException.
        /// </summary>
        private async Task<T> TryGetDocumentActionData(NativeActivityContext context, IOrchestratorClient orchestratorClient, string folderPath, CancellationToken cancellationToken)
        {
            // The guard rejects a missing id with an ArgumentException whose message is "Id", so
            // taskId.Value below is never read on null.
            var taskId = this.GetFromActionInput(
                context,
                a => a.Id,
                argumentName: nameof(DocumentActionData.Id),
                guard: (long? id) => id.HasValue);
            var taskDataDto = await orchestratorClient.GetTaskDataByIdAsync(taskId.Value, cancellationToken);

            var dataDto = this.GetDocumentActionData(taskDataDto, folderPath);
            if (dataDto == null)
            {
                Trace.TraceError(Properties.UiPath_IntelligentOCR_Activities.OrchestratorResponseIsNullError);
                throw new OrchestratorException(Properties.UiPath_IntelligentOCR_Activities.OrchestratorResponseIsNullError);
            }
            return dataDto;
        }

        /// <summary>
        /// Shared accessor for a single property of ActionInput. An unset input throws a message
        /// naming this activity's action type. When a guard is given and returns false, an
        /// ArgumentException carrying argumentName as its message is thrown. Without a guard, the
        /// value is returned as read, null included.
        /// </summary>
        protected U GetFromActionInput<U>(NativeActivityContext context, Func<T, U> propertyGetter, string argumentName = null, Predicate<U> guard = null)
        {
            var rawActionInput = this.ActionInput.Get(
                context,
                string.Format(
                    Properties.UiPath_IntelligentOCR_Activities.DocumentActionMissingActionInputException,
                    this._documentActionType));
            var value = propertyGetter(rawActionInput);
            if (guard != null && !guard(value))
            {
                throw new ArgumentException(argumentName);
            }
            return value;
        }

        /// <summary>
        /// Subclasses turn the raw task DTO into their typed action data, and returning null makes
        /// TryGetDocumentActionData fail.
        /// </summary>
        protected abstract T GetDocumentActionData(TaskDataDto taskDataDto, string folderPath);

        /// <summary>
        /// Resolves the storage bucket: a non-empty BucketName is looked up by name first, and only
        /// when that gives no id does a non-zero BucketId apply. For example, name "Docs" not found
        /// with BucketId 42 returns 42, an empty name with BucketId 0 throws, and a found name wins
        /// over any BucketId.
        /// </summary>
        protected async Task<long> GetBucketId(DocumentData data, IOrchestratorClient orchestratorClient, CancellationToken cancellationToken)
        {
            if (!string.IsNullOrEmpty(data.BucketName))
            {
                var id = await orchestratorClient.GetBucketIdByNameAsync(data.BucketName, cancellationToken);
                if (id.HasValue)
                {
                    return id.Value;
                }
            }

            // Zero is treated as no bucket id, so a stored id of 0 can never be returned.
            if (data.BucketId != 0)
            {
                return data.BucketId;
            }

            // Reached when neither the name lookup nor the numeric id gives a bucket, and the
            // error message shows the bucket name, which may be empty.
            throw new ArgumentException(string.Format(
                    Properties.UiPath_IntelligentOCR_Activities.InvalidBucketName,
                    data.BucketName));
        }

        /// <summary>
        /// Called only for Completed tasks. The subclass downloads its results and returns the
        /// delegate that sets outputs, and continueOnError tells it whether failures while setting
        /// them may be swallowed.
        /// </summary>
        protected abstract Task<Action<NativeActivityContext>> HandleCompletedTask(
            TorvaVio.Telemetry.ITelemetryService telemetryService,
            T actionData,
            string localFolderPath,
            IOrchestratorClient orchestratorClient,
            bool continueOnError,
            CancellationToken cancellationToken);
    }

    /// <summary>
    /// Runs an asynchronous Begin/End operation as a workflow activity. Persistence is blocked
    /// while the operation is in flight, and a bookmark carries the result back into the workflow
    /// when it does not finish synchronously.
    /// </summary>
    public abstract class AsyncNativeActivity : NativeActivity
    {
        /// <summary>
        /// Must be true because Execute creates a bookmark that can leave the activity waiting.
        /// </summary>
        protected override bool CanInduceIdle { get { return true; } }
        /// <summary>
        /// Per-instance cancellation source read by Cancel. Like the other variables, it is created
        /// in CacheMetadata, so it exists only after metadata has been cached.
        /// </summary>
        protected Variable<CancellationTokenSource> CancellationToken { get; set; }

        /// <summary>
        /// No-persist handle held for the span between BeginExecute and EndExecute, so the workflow
        /// is not saved mid-operation.
        /// </summary>
        private Variable<NoPersistHandle> _noPersistHandle;
        private Variable<System.Activities.Bookmark> _bookmark;
        
        /// <summary>
        /// Order matters here: enter no-persist, create the bookmark, then begin. If the operation
        /// completes synchronously, everything is undone at once and EndExecute runs inline.
        /// Otherwise the bookmark stays open until BookmarkResumptionCallback runs.
        /// </summary>
        protected override void Execute(NativeActivityContext context)
        {
            var noPersistHandle = _noPersistHandle.Get(context);

            noPersistHandle.Enter(context);

            // The bookmark has to exist before BeginExecute, because the completion callback may
            // fire and try to resume it straight away.
            var bookmark = context.CreateBookmark(BookmarkResumptionCallback);
            _bookmark.Set(context, bookmark);

            var helper = context.GetExtension<BookmarkResumptionHelper>();

            // This closure is passed as the async state, and AsyncCompletionCallback casts the
            // state back to it to resume the bookmark with the result.
            Action<IAsyncResult> callback = result => helper.ResumeBookmark(bookmark, result);
            var asyncResult = BeginExecute(context, AsyncCompletionCallback, callback);

            // On synchronous completion AsyncCompletionCallback does nothing, so this branch alone
            // closes the no-persist zone, drops the bookmark and ends the operation.
            if (asyncResult.CompletedSynchronously)
            {
                noPersistHandle.Exit(context);
                context.RemoveBookmark(bookmark);
                EndExecute(context, asyncResult);
            }
           
        }

        /// <summary>
        /// Subclasses start their work here and must invoke callback with an IAsyncResult whose
        /// AsyncState is the given state object.
        /// </summary>
        protected abstract IAsyncResult BeginExecute(NativeActivityContext context, AsyncCallback callback, object state);

        /// <summary>
        /// Completion callback for BeginExecute. It acts only for asynchronous completion and
        /// leaves the synchronous case to Execute.
        /// </summary>
        private void AsyncCompletionCallback(IAsyncResult asyncResult)
        {
            if (!asyncResult.CompletedSynchronously)
            {
                (asyncResult.AsyncState as Action<IAsyncResult>)(asyncResult);
            }
        }

        /// <summary>
        /// Runs on the workflow when the helper resumes the bookmark. The value is the IAsyncResult
        /// of the finished operation, so EndExecute can collect its outcome.
        /// </summary>
        private void BookmarkResumptionCallback(NativeActivityContext context, Bookmark bookmark, object value)
        {
            // Leaves the no-persist zone before ending, so the workflow may persist again once the
            // result is in.
            _noPersistHandle.Get(context).Exit(context);

            var result = value as IAsyncResult;
            EndExecute(context, result);
            
            context.RemoveBookmark(bookmark);
        }

        /// <summary>
        /// Creates the implementation variables and registers them so the runtime gives each
        /// activity instance its own copies, then makes BookmarkResumptionHelper available.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            _noPersistHandle = new Variable<NoPersistHandle>();
            _bookmark = new Variable<Bookmark>();
            CancellationToken = new Variable<CancellationTokenSource>();

            metadata.AddImplementationVariable(_noPersistHandle);
            metadata.AddImplementationVariable(_bookmark);
            metadata.AddImplementationVariable(CancellationToken);

            // The default provider means a host that adds no helper of its own still gets one, so
            // GetExtension in Execute finds an instance.
            metadata.RequireExtension<BookmarkResumptionHelper>();
            metadata.AddDefaultExtensionProvider(() => new BookmarkResumptionHelper());

            base.CacheMetadata(metadata);
        }

        /// <summary>
        /// Signals the cancellation source, marks the activity canceled and cancels any children.
        /// </summary>
        protected override void Cancel(NativeActivityContext context)
        {
            CancellationToken.Get(context).Cancel();
            context.MarkCanceled();
            context.CancelChildren();
        }

        /// <summary>
        /// Subclasses finish the operation and set outputs here. It is called from Execute for a
        /// synchronous result or from the bookmark callback for an asynchronous one.
        /// </summary>
        protected abstract void EndExecute(NativeActivityContext context, IAsyncResult result);
    }

    /// <summary>
    /// Workflow extension that keeps the instance proxy passed to SetInstance and uses it to resume
    /// bookmarks from outside the workflow thread.
    /// </summary>
    internal sealed class BookmarkResumptionHelper : System.Activities.Hosting.IWorkflowInstanceExtension
    {
        System.Activities.Hosting.WorkflowInstanceProxy _instance;

        /// <summary>
        /// Begins the resumption and waits for it through EndResumeBookmark, so the calling thread
        /// blocks until the runtime has accepted the value.
        /// </summary>
        internal void ResumeBookmark(System.Activities.Bookmark bookmark, object value)
        {
            _instance.EndResumeBookmark(_instance.BeginResumeBookmark(bookmark, value, null, null));
        }

        /// <summary>
        /// Begins a resumption without waiting for it to finish.
        /// </summary>
        internal void BeginResumeBookmark(System.Activities.Bookmark bookmark, object value)
        {
            _instance.BeginResumeBookmark(bookmark, value, null, null);
        }

        /// <summary>
        /// Brings in no further extensions.
        /// </summary>
        IEnumerable<object> System.Activities.Hosting.IWorkflowInstanceExtension.GetAdditionalExtensions() { yield break; }
        /// <summary>
        /// Called by the runtime with the proxy for this workflow instance, so both resume methods
        /// need it to have run first.
        /// </summary>
        void System.Activities.Hosting.IWorkflowInstanceExtension.SetInstance(System.Activities.Hosting.WorkflowInstanceProxy instance)
        {
            _instance = instance;
        }
    }
}
