using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Contracts.Utils;
using UiPath.Studio.Plugin.Workflow.Contracts.Metamodel.DataBackbone;
using UiPath.Studio.Plugin.Workflow.Contracts.Project;
using UiPath.Studio.Plugin.Workflow.Shared.CodedWorkflows;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Validators
{
    /// <summary>  
    /// A class that handles code automation validation.  
    /// </summary>  
    /// <remarks>  
    /// This class uses dependencies such as profile, project service, and code project shell service.  
    /// </remarks>  
    public class CodeAutomationValidator : IBlockValidator, IDisposable
    {
        private readonly ICodeProjectShellService _projectAnalyzerEndpoint;
        private readonly IProfile _profile;
        private readonly IProjectService _projectService;

        private EventHandler<ProjectAnalyzeUpdatedEventArgs> _projectAnalyzeUpdatedHandler;
        private EventHandler<ProjectAnalyzeFinishedEventArgs> _projectAnalyzeFinishedHandler;

        public CodeAutomationValidator(IProfile profile, IProjectService projectService, ICodeProjectShellService projectAnalyzerEndpoint)
        {
            _projectAnalyzerEndpoint = projectAnalyzerEndpoint;
            _profile = profile;
            _projectService = projectService;
            _projectAnalyzerEndpoint.ProjectAnalyzeUpdated += _projectAnalyzerEndpoint_ProjectAnalyzeUpdated;
            _projectAnalyzerEndpoint.ProjectAnalyzeFinished += _projectAnalyzerEndpoint_ProjectAnalyzeFinished;
        }

        private void _projectAnalyzerEndpoint_ProjectAnalyzeFinished(object sender, ItemValidationResult e) =>
            _projectAnalyzeFinishedHandler.SafeInvoke(sender, new ProjectAnalyzeFinishedEventArgs { Result = e });

        private void _projectAnalyzerEndpoint_ProjectAnalyzeUpdated(object sender, int doneItems) =>
            _projectAnalyzeUpdatedHandler.SafeInvoke(sender, new ProjectAnalyzeUpdatedEventArgs { AnalyzedItems = doneItems });

        /// <summary>  
        /// Determines whether the code automation can be validated based on the provided <paramref name="validationSettings"/>.  
        /// </summary>  
        /// <param name="validationSettings">The validation settings.</param>  
        /// <returns>True if the code automation can be validated, false otherwise.</returns>  
        public bool CanValidate(ValidationSettings validationSettings) =>
            _projectService.CurrentProject is IWorkflowProjectModel workflowProject &&
                   _profile.GetFlag("EnableCodedWorkflows") &&
                   validationSettings.IsHeavyValidation &&
                   workflowProject.GetCSharpSourceFiles().Any();

        /// <summary>  
        /// Validates the code automation with the provided validation settings and cancellation token.  
        /// </summary>  
        /// <param name="validationSettings">The validation settings.</param>  
        /// <param name="cancellationToken">The cancellation token.</param>  
        /// <returns>The result of the validation.</returns>  
        public async Task<ItemValidationResult> Validate(ValidationSettings validationSettings, CancellationToken cancellationToken)
        {
            return await ValidateWithLoadingForm(validationSettings, null, cancellationToken);
        }

        /// <summary>  
        /// Validates the code automation with the provided validation settings, progress tracker, and cancellation token.  
        /// </summary>  
        /// <param name="validationSettings">The validation settings.</param>  
        /// <param name="progressTracker">The progress tracker.</param>  
        /// <param name="cancellationToken">The cancellation token.</param>  
        /// <returns>The result of the validation.</returns>  
        public async Task<ItemValidationResult> ValidateWithLoadingForm(ValidationSettings validationSettings, ProgressTracker progressTracker, CancellationToken cancellationToken)
        {
            if (!CanValidate(validationSettings))
            {
                return new ItemValidationResult(true);
            }

            // Handlers from an earlier call are dropped first, so a previous run's closures cannot
            // update this run's tracker or complete its task.
            UnsubscribeFromPreviousHandlers();

            var tcs = new TaskCompletionSource<ItemValidationResult>();
            int testAsyncOperationTimeout = 360;
            // 360 / 72 gives 5 seconds: the analysis is abandoned if no progress update arrives
            // for 5 seconds, while the whole check is bounded at 360 seconds.
            int blockValidationUpdateTimeout = testAsyncOperationTimeout / 72;

            var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            var timeoutTask = Task.Delay(TimeSpan.FromSeconds(testAsyncOperationTimeout), cts.Token);

            int prevDone = 0;
            // Starts the inactivity window before the first update; each update pushes it back by
            // another 5 seconds.
            cts.CancelAfter(TimeSpan.FromSeconds(blockValidationUpdateTimeout));
            _projectAnalyzeUpdatedHandler += (object sender, ProjectAnalyzeUpdatedEventArgs args) => {
                // The analyzer reports a running total, so only the difference since the last
                // update is added to the tracker; for example, totals of 3 and then 7 add 3 and
                // then 4.
                progressTracker?.IncrementDoneItems(args.AnalyzedItems - prevDone);
                prevDone = args.AnalyzedItems;
                cts.CancelAfter(TimeSpan.FromSeconds(blockValidationUpdateTimeout));
                // The caller's token is checked on each update, so cancellation tells the analyzer
                // to stop before the exception is thrown.
                if (cancellationToken.IsCancellationRequested)
                {
                    _projectAnalyzerEndpoint.CancelAnalyzingProject();
                    cancellationToken.ThrowIfCancellationRequested();
                }
            };

            _projectAnalyzeFinishedHandler += (object sender, ProjectAnalyzeFinishedEventArgs args) =>
            {
                // Handlers are removed before the result is set, so a late update or a second
                // finish cannot reach this call's closures.
                UnsubscribeFromPreviousHandlers();
                tcs.SetResult(args.Result);
            };

            // Handlers must be attached before the analysis starts, or early updates and a fast
            // finish would be missed.
            await _projectAnalyzerEndpoint.AnalyzeProjectAsync();
            // The delay task observes the linked token, so cancelling the caller's token or
            // reaching the inactivity limit ends it and takes this branch too.
            if (await Task.WhenAny(tcs.Task, timeoutTask) == timeoutTask)
            {
                UnsubscribeFromPreviousHandlers();
                // The result task is faulted so that a finish event arriving later has no pending
                // result left to set.
                tcs.SetException(new TimeoutException("The operation timed out."));
                // A timeout is reported as a failed, canceled result rather than as an exception.
                return new ItemValidationResult(false)
                {
                    Canceled = true,
                };
            }

            // WhenAny picked the result task here, so it has already completed and Result does not
            // block.
            return tcs.Task.Result;
        }

        /// <summary>
        /// Each delegate in the chain is removed one by one, which leaves the handler field null
        /// once every subscriber is gone.
        /// </summary>
        private void UnsubscribeFromPreviousHandlers()
        {
            foreach (var @delegate in _projectAnalyzeUpdatedHandler?.GetInvocationList() ?? Enumerable.Empty<Delegate>())
            {
                _projectAnalyzeUpdatedHandler -= (EventHandler<ProjectAnalyzeUpdatedEventArgs>)@delegate;
            }

            foreach (var @delegate in _projectAnalyzeFinishedHandler?.GetInvocationList() ?? Enumerable.Empty<Delegate>())
            {
                _projectAnalyzeFinishedHandler -= (EventHandler<ProjectAnalyzeFinishedEventArgs>)@delegate;
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Only the analyzer event subscriptions are released; the analyzer's own lifetime is left
        /// to whoever owns it.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _projectAnalyzerEndpoint.ProjectAnalyzeUpdated -= _projectAnalyzerEndpoint_ProjectAnalyzeUpdated;
                _projectAnalyzerEndpoint.ProjectAnalyzeFinished -= _projectAnalyzerEndpoint_ProjectAnalyzeFinished;
            }
        }
    }
}
