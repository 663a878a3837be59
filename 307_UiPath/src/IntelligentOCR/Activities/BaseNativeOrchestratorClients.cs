using System;
using System.Net.Http;
using System.Activities;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Diagnostics;
using Microsoft.Rest;
using UiPath.IntelligentOCR.Activities.Actions.Utils;
using UiPath.Shared.Activities;
using UiPath.Activities.Contracts;
using UiPath.Activities.Contracts.Persistence;
using UiPath.DocumentUnderstanding.Persistence;

using UiPath.IntelligentOCR.Activities.Actions.Model;
using Resources = UiPath.IntelligentOCR.Activities.Properties.UiPath_IntelligentOCR_Activities;
using System.Threading;
using UiPath.DocumentUnderstanding.Persistence.Extensions;

namespace UiPath.IntelligentOCR.Activities
{
    /// <summary>
    ///     Base activity for blocking calls to UiPath Orchestrator (HTTP(S) calls).
    /// </summary>
    public abstract class BaseOrchestratorClientAsyncActivity : AsyncCodeActivity
    {
        private readonly IOrchestratorService _orchestratorService;

        /// <summary>
        ///     The factory for orchestrator client.
        /// </summary>
        /// <param name="context">The activity context.</param>
        /// <param name="orchestratorClient">The orchestrator client.</param>
        protected abstract Task<object> OnExecuteAsync(IOrchestratorClient orchestratorClient, AsyncCodeActivityContext context, CancellationToken ct);

        /// <summary>
        ///     Gets or sets the Timeout in milliseconds.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Common))]
        [LocalizedDisplayName(nameof(Resources.TimeoutMS))]
        [LocalizedDescription(nameof(Resources.TimeoutMSDescription))]
        public InArgument<int> TimeoutMs { get; set; }

        /// <summary>
        ///     Gets or sets whether to continue execution if the activity fails.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Common))]
        [DefaultValue(null)]
        [LocalizedDisplayName(nameof(Resources.ContinueOnError))]
        [LocalizedDescription(nameof(Resources.ContinueOnErrorDescription))]
        public InArgument<bool> ContinueOnError { get; set; }

        /// <summary>
        ///     Gets or sets the folderPath in UiPath Orchestrator.
        /// </summary>
        [LocalizedCategory(nameof(Resources.ActionDetails))]
        [LocalizedDisplayName(nameof(Resources.FolderPathDisplayName))]
        [LocalizedDescription(nameof(Resources.FolderPathDescription))]
        public InArgument<string> FolderPath { get; set; }

        /// <summary>
        ///     Initializes a new instance of the <see cref="BaseOrchestratorClientAsyncActivity" /> class.
        /// </summary>
        /// <param name="service">An instance of the IOrchestratorActivityService interface.</param>
        protected BaseOrchestratorClientAsyncActivity(IOrchestratorService service)
        {
            // The required TLS version is set when the activity is built, before any client for
            // the server is created.
            TlsManager.SetRequiredTlsVersion();
            _orchestratorService = service;
        }

        /// <summary>
        ///     Execute Event
        /// </summary>
        /// <param name="context">The current Context</param>
        /// <param name="callback"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        protected override IAsyncResult BeginExecute(AsyncCodeActivityContext context, AsyncCallback callback, object state)
        {
            try
            {
                var cancellationToken = context.GetCT();
                // When TimeoutMs is not set, the client timeout falls back to 30000 ms (30
                // seconds).
                var client = _orchestratorService.GetOrchestratorClient(context, context.GetValueOrDefault(TimeoutMs, 30000), context.GetValue(FolderPath), cancellationToken);
                var task = OnExecuteAsync(client, context, cancellationToken);
                // The Task is wrapped as the IAsyncResult. EndExecute casts it back to Task, so
                // whatever is returned here must be a Task.
                return task.ToApm(callback, state, context.GetCTS());
            }
            catch (Exception e)
            {
                // OnError runs before the suppress check, so derived classes see every synchronous
                // failure, even when ContinueOnError later swallows it.
                OnError(context, e);
                Trace.TraceError(e.ToString());
                if (!ContinueOnError.Get(context))
                {
                    throw;
                }
                // When the failure is suppressed, an already completed task with a null result is
                // returned. EndExecute then sees RanToCompletion and still calls
                // OnProcessResponse, so overrides must cope with a null result.
                return Task.FromResult<object>(null).ToApm(callback, state, context.GetCTS());
            }
        }

        /// <summary>
        ///     Close Event
        /// </summary>
        /// <param name="context">The current Context</param>
        /// <param name="result"></param>
        protected override void EndExecute(AsyncCodeActivityContext context, IAsyncResult result)
        {
            // Cast to Task to expose the potential exceptions
            var task = result as Task;

            // The ContinueOnError flag is read again at the end, so the same flag governs both
            // failures raised while starting and failures raised by the task.
            var suppress = ContinueOnError.Get(context);
            ThrowIfNeeded(task, suppress);

            // Only a successfully finished task reaches OnProcessResponse. A suppressed fault or
            // cancellation ends the activity without populating outputs.
            if (task.Status != TaskStatus.RanToCompletion)
            {
                return;
            }
            OnProcessResponse(context, result);
        }

        /// <summary>
        ///     Query Orchestrator logic to handle the process result (if any) and populate the outvariables.
        /// </summary>
        /// <param name="context">The current Context</param>
        /// <param name="result">The result of OnExecuteAsync</param>
        protected virtual void OnProcessResponse(AsyncCodeActivityContext context, IAsyncResult result)
        {
        }

        /// <summary>
        ///     Query Orchestrator logic to handle an exception.
        /// </summary>
        /// <param name="context">The current Context</param>
        /// <param name="ex">The exception</param>
        protected virtual void OnError(AsyncCodeActivityContext context, Exception ex)
        {
        }

        /// <summary>
        ///     Will throw an exception if the received <see cref="Task" /> is null, resulted in an exception or was cancelled.
        /// </summary>
        /// <param name="task">The activity task</param>
        /// <param name="suppressThrowException">true if the activity should suppress all the exceptions</param>
        private static void ThrowIfNeeded(Task task, bool suppressThrowException = false)
        {
            // If the IAsyncResult is not a Task, the cast above yields null, and it is reported as
            // a null Orchestrator response.
            if (task == null)
            {
                Trace.TraceError(Resources.OrchestratorResponseIsNullError);
                if (!suppressThrowException)
                {
                    throw new OrchestratorException(Resources.OrchestratorResponseIsNullError);
                }
                return;
            }

            try
            {
                // This throws only for a faulted or cancelled task, and only when suppression is
                // off.
                task.ThrowIfNeeded(suppressThrowException);
            }
            catch (ArgumentValueNotSetException)
            {
                // These exception types are rethrown unchanged, so their type and stack reach the
                // workflow.
                throw;
            }
            catch (PersistenceActivityException)
            {
                throw;
            }
            catch (OrchestratorException)
            {
                throw;
            }
            catch (Exception e)
            {
                // Any other exception is rewrapped as an OrchestratorException. Only the message
                // is kept, so the original type, stack and inner exception are not passed on.
                throw new OrchestratorException(e.Message);
            }
        }

        /// <summary>
        ///     Returns the URL for the document task.
        /// </summary>
        /// <param name="context">The host execution context.</param>
        /// <param name="id">The ID of the task.</param>
        /// <returns>The URL for the document task with the specified ID.</returns>
        protected string GetTaskUrl(ActivityContext context, long? id)
        {
            // The task URL is built from the server URL of the current context and the task id.
            // The id may be null.
            return OrchestratorUtilities.GetTaskUrl(_orchestratorService.GetOrchestratorUrl(context), id);
        }
    }

    /// <summary>
    ///     Base native activity for UiPath Orchestrator blocking calls
    /// </summary>
    /// <typeparam name="TItem">Return type for Orchestrator calls.</typeparam>
    public abstract class BaseWaitOrchestratorClientAsyncActivity<TItem> : NativeActivity
        where TItem : DocumentActionData
    {
        private readonly IOrchestratorService _orchestratorService;
        private readonly AsyncTaskNativeImplementation _impl = new AsyncTaskNativeImplementation();

        /// <summary>
        ///     Used to access the instance of the Wait object resulting from executing the correspondent action.
        /// </summary>
        [Browsable(false)]
        public InOutArgument<TItem> WaitItemDataObject { get; set; }
        
        /// <summary>
        ///     Gets or sets the message that will be used by Action Center items.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Common))]
        [LocalizedDisplayName(nameof(Resources.StatusMessage))]
        [LocalizedDescription(nameof(Resources.StatusMessageDescription))]
        public InArgument<string> StatusMessage { get; set; }

        /// <summary>
        ///     Gets or sets the timeout in milliseconds.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Common))]
        [LocalizedDisplayName(nameof(Resources.TimeoutMS))]
        [LocalizedDescription(nameof(Resources.TimeoutMSDescription))]
        public InArgument<int> TimeoutMs { get; set; }

        /// <summary>
        ///     Gets or sets whether to continue execution if the activity fails.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Common))]
        [DefaultValue(null)]
        [LocalizedDisplayName(nameof(Resources.ContinueOnError))]
        [LocalizedDescription(nameof(Resources.ContinueOnErrorDescription))]
        public InArgument<bool> ContinueOnError { get; set; }

        /// <summary>
        ///     Initializes a new instance of the <see cref="BaseWaitOrchestratorClientAsyncActivity{TItem}" /> class.
        /// </summary>
        /// <param name="service">An instance of the <see cref="IOrchestratorService"/> interface.</param>
        protected BaseWaitOrchestratorClientAsyncActivity(IOrchestratorService service)
        {
            // The required TLS version is set when the activity is built, before any client for
            // the server is created.
            TlsManager.SetRequiredTlsVersion();
            _orchestratorService = service;
        }
     
        /// <inheritdoc />
        protected override bool CanInduceIdle => true;

        /// <inheritdoc />
        protected override void Cancel(NativeActivityContext context)
        {
            // The wait implementation cancels its own pending work first. Only then does the base
            // cancel the activity.
            _impl.Cancel(context);
            base.Cancel(context);
        }

        /// <inheritdoc />
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // The wait implementation declares its own metadata before the base and before the
            // extension checks run.
            _impl.CacheMetadata(metadata);
            base.CacheMetadata(metadata);
            EnsurePrerequisiteExtensions(metadata);
        }

        /// <summary>
        ///     Ensures that the prerequsite extensions are present.
        /// </summary>
        /// <param name="metadata">The activity metadata.</param>
        protected virtual void EnsurePrerequisiteExtensions(NativeActivityMetadata metadata)
        {
            // Persist needs IPersistenceBookmarks to register wait triggers. Requiring both
            // extensions here makes their absence fail at validation rather than at resume.
            metadata.RequireExtension<IWorkflowRuntime>();
            metadata.RequireExtension<IPersistenceBookmarks>();
        }

        /// <summary>
        ///     Returns the orchestrator client for the specified context etc.
        /// </summary>
        /// <param name="context">The host execution context.</param>
        /// <param name="folderPath">The UiPath Orchestrator folder path value.</param>
        /// <param name="cancellationToken">The cancellation token for the underlying operation.</param>
        /// <returns>The orchestrator client for the specified context etc.</returns>
        protected IOrchestratorClient GetOrchestratorClient(NativeActivityContext context, string folderPath, CancellationToken cancellationToken)
        {
            // This uses the same 30000 ms default timeout as the non-waiting base when TimeoutMs
            // is not set.
            return _orchestratorService.GetOrchestratorClient(context, context.GetValueOrDefault(TimeoutMs, 30000), folderPath, cancellationToken);
        }

        /// <summary>
        ///     Returns the URL for the document task.
        /// </summary>
        /// <param name="context">The host execution context.</param>
        /// <param name="id">The ID of the task.</param>
        /// <returns>The URL for the document task with the specified ID.</returns>
        protected string GetTaskUrl(ActivityContext context, long? id)
        {
            return OrchestratorUtilities.GetTaskUrl(_orchestratorService.GetOrchestratorUrl(context), id);
        }

        /// <summary>
        ///     Execute Event
        /// </summary>
        /// <param name="context">The <see cref="NativeActivityContext" /> of the activity.</param>
        /// <param name="cancellationToken"></param>
        protected virtual async Task<Action<NativeActivityContext>> ExecuteAsync(NativeActivityContext context, CancellationToken cancellationToken)
        {
            // ContinueOnError is read once, before the call, so the same value is passed to
            // OnExecuteAsync and used for the catch blocks below.
            var suppress = ContinueOnError.Get(context);
            try
            {
                return await OnExecuteAsync(context, suppress, cancellationToken);
            }
            catch(HttpOperationException e)
            {
                // HTTP failures carrying a server response are turned into OrchestratorException.
                // When suppressed, they are only traced.
                Trace.TraceError(e.ToString());
                if (!suppress)
                {
                    throw e.ToOrchestratorException();
                }
            }
            catch (HttpRequestException e)
            {
                // Transport-level HTTP failures are converted the same way as failures that carry
                // a response.
                Trace.TraceError(e.ToString());
                if (!suppress)
                {
                    throw e.ToOrchestratorException();
                }
            }
            catch (Exception e)
            {
                Trace.TraceError(e.ToString());
                if (!suppress)
                {
                    // Other exceptions are rethrown unchanged, keeping their original type.
                    throw;
                }
            }
            // Every suppressed failure ends with a no-op continuation, so the activity completes
            // without touching its outputs.
            return endContext => { };
        }

        /// <summary>
        ///     The factory for the orchestrator client.
        /// </summary>
        /// <param name="context">The activity context.</param>
        /// <param name="continueOnError">Whether the activity should continue executing despite an error.</param>
        /// <param name="cancellationToken"></param>
        protected abstract Task<Action<NativeActivityContext>> OnExecuteAsync(NativeActivityContext context, bool continueOnError, CancellationToken cancellationToken);

        /// <inheritdoc />
        protected override void Execute(NativeActivityContext context)
        {
            // The work starts asynchronously, and OnBookmarkResume runs once it finishes and the
            // workflow resumes.
            _impl.Execute(context, ExecuteAsync, OnBookmarkResume);
        }

        /// <summary>
        /// This runs after the asynchronous work resumes the workflow. It decides whether the
        /// workflow must go on waiting for the review task.
        /// </summary>
        private void OnBookmarkResume(NativeActivityContext context, Bookmark bookmark, object value)
        {
            // The wait implementation handles the resumption value first. WaitItemDataObject is
            // read only after that.
            _impl.BookmarkResumptionCallback(context, value);

            var item = WaitItemDataObject.Get(context);
            // The item is cleared so that a stale item from this round is not read again on the
            // next resume.
            WaitItemDataObject.Set(context, null);

            // A missing item or a completed item ends the wait. Any other status registers a new
            // wait trigger for the same item id.
            if ((item != null) && (item.Status != DocumentActionStatus.Completed))
            {
                var message = StatusMessage.Get(context);

                Persist(
                    context, new ResumeTriggerDto
                    {
                        ItemId = item.Id,
                        TriggerType = JobTriggerType.Wait,
                        TriggerMessage = message
                    });
            }
        }

        /// <summary>
        ///     Registers a perstistence bookmark with the specified bookmark.
        /// </summary>
        /// <param name="context">The execution context under which the activity executes.</param>
        /// <param name="resumeTriggerDto">The resume bookmark data transfer object (DTO).</param>
        protected virtual void Persist(NativeActivityContext context, object resumeTriggerDto)
        {
            // The bookmark name is a fresh Guid, so each wait round gets a distinct bookmark. That
            // same name links the persistence bookmark to the workflow bookmark.
            var bookmark = context.CreateBookmark(Guid.NewGuid().ToString(), OnWaitResume);
            context.GetExtension<IPersistenceBookmarks>().RegisterBookmark(
                new PersistenceBookmark(bookmark.Name, resumeTriggerDto));
        }

        private void OnWaitResume(NativeActivityContext context, Bookmark bookmark, object value)
        {
            // Resuming after a wait runs the whole execute cycle again. This repeats until the
            // item is completed, missing, or an error ends it.
            _impl.Execute(context, ExecuteAsync, OnBookmarkResume);
        }
    }
}
