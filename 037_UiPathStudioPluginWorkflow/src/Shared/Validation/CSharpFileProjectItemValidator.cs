using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Contracts.Project;
using UiPath.Studio.Plugin.Workflow.Shared.CodedWorkflows;
using UiPath.Studio.Plugin.Workflow.Shared.CodedWorkflows.Models;
using UiPath.Studio.Plugin.Workflow.Shared.CodedWorkflows.Validators;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Shared.Validation;

public class CSharpFileProjectItemValidator : ICSharpFileProjectItemValidator
{
    private readonly ICodeProjectShellService _projectAnalyzerEndpoint;
    private readonly IProfile _profile;
    private readonly IProjectService _projectService;
    
    /// <summary>
    /// Completed by the analyzer's finish event; replaced for each first request, so waiting
    /// requests may observe the previous one.
    /// </summary>
    private TaskCompletionSource<ItemValidationResult> _tcs = new();
    private CancellationTokenSource _linkedCancellationSource = new();
    
    // 300 ms is the default External Tool debouncing time
    private const int MaxDelay = 300;
    private const int MaxAnalyzingTimeoutMinutes = 5;
    private readonly SemaphoreSlim _semaphore = new(1);
    private bool _isAnalyzingStarted;
    /// <summary>
    /// Milliseconds a waiting request sleeps, shrinking as the analysis progresses and reset to
    /// MaxDelay when it ends.
    /// </summary>
    private double _dynamicDelay = MaxDelay;

    public CSharpFileProjectItemValidator(IProfile profile, ICodeProjectShellService projectAnalyzerEndpoint, IProjectService projectService)
    {
        _projectAnalyzerEndpoint = projectAnalyzerEndpoint;
        _profile = profile;
        _projectService = projectService;
    }

    private void ProjectAnalyzeFinished(object sender, ItemValidationResult e) => _tcs.TrySetResult(e);

    /// <summary>
    /// A cancelled first request stops the analyzer on the next progress event rather than
    /// immediately.
    /// </summary>
    private void ProjectAnalyzeUpdated(object sender, AnalyzerUpdateModel analyzerUpdateModel)
    {
        if (_linkedCancellationSource.Token.IsCancellationRequested && _linkedCancellationSource.Token.CanBeCanceled)
        {
            _projectAnalyzerEndpoint.CancelAnalyzing();
        }

        // On a large solution, MCS can report many updates before completing the analysis
        // those updates might come faster than the debouncing time (MaxDelay) of the enhancers, but that's ok (we want it to be as fast as possible)
        double processedItemPercent = (double)analyzerUpdateModel.ProcessedItems / analyzerUpdateModel.AllItems;
        _dynamicDelay = (int)((1 - processedItemPercent) * MaxDelay);
        _dynamicDelay *= 0.9; // in case of late updates from MCSyntaxAnalyzerService
    }

    /// <summary>
    /// Requires a workflow project and the coded workflows flag (a project of this version always
    /// has its target framework selected).
    /// </summary>
    public bool CanValidate(ValidationSettings validationSettings)
    {
        return _projectService.CurrentProject is IWorkflowProjectModel
               && _profile.GetFlag("EnableCodedWorkflows");
    }

    public async Task<ItemValidationResult> Validate(ValidationSettings validationSettings, CancellationToken cancellationToken)
    {
        // Nothing to analyze counts as a passing result.
        if (!CanValidate(validationSettings))
        {
            return new ItemValidationResult(true);
        }

        // this semaphore will only allow one request to perform validation, while any later request will wait the MaxDelay time (debouncing)
        // before checking for errors in the file that was validated
        await _semaphore.WaitAsync(cancellationToken);

        // The semaphore only guards the started flag; it is released before the analysis runs, so
        // later requests are not blocked by it.
        try
        {
            // The wait finishes on the first of result or delay, and the passing result is
            // returned either way; a cancelled delay faults WhenAny's inner task, not this await.
            if (_isAnalyzingStarted)
            {
                // from 2nd request on, it just waits the dynamic delay time
                await Task.WhenAny(_tcs.Task, Task.Delay((int)_dynamicDelay, cancellationToken));
                // no errors for this one, so early return to avoid 2nd request
                return new ItemValidationResult(true);
            }

            // Cleared only in the finally below, so one exception there still resets the state for
            // the next request.
            _isAnalyzingStarted = true;
        }
        finally
        {
            _semaphore.Release();
        }

        // at this point, it is the 1st request
        try
        {
            // Handlers are attached before the analysis starts so no finish event is missed.
            _projectAnalyzerEndpoint.ProjectAnalyzeUpdated += ProjectAnalyzeUpdated;
            _projectAnalyzerEndpoint.ProjectAnalyzeFinished += ProjectAnalyzeFinished;
            _tcs = new ();
            _linkedCancellationSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            
            await _projectAnalyzerEndpoint.AnalyzeProjectAsync();

            cancellationToken.ThrowIfCancellationRequested();
            // wait here until the MCS API sends an "update" event about a global analysis finished
            // or until the delay or cancellation token expires
            
            // workaround: until task cancel is implemented
            // DebounceDispatcher await Tasks only for 5 minutes

            var awaitedTask = await Task.WhenAny(_tcs.Task, Task.Delay(TimeSpan.FromMinutes(MaxAnalyzingTimeoutMinutes), cancellationToken));
            // analysis might take to long (e.g. on large projects) to the point that all delayed tasks times out and no result is reached
            // early return to avoid hang
            return awaitedTask == _tcs.Task ? _tcs.Task.Result : new ItemValidationResult(false, null, awaitedTask.IsCanceled);
        }
        finally
        {
            _projectAnalyzerEndpoint.ProjectAnalyzeUpdated -= ProjectAnalyzeUpdated;
            _projectAnalyzerEndpoint.ProjectAnalyzeFinished -= ProjectAnalyzeFinished;

            // Reset so the next request starts a fresh analysis with the full delay.
            _isAnalyzingStarted = false;
            _dynamicDelay = MaxDelay;
        }
    }
}
