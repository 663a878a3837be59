/*
 * Cleans up dependencies and imports in the current project's workflows, using validation results
 * that report migration errors. Each trigger (a public method or the validation-completed handler)
 * claims the project in _cleanedProject and may ask the user for consent. It then validates, sends
 * one remote cleanup request per workflow fix to the project process under a loading form, and
 * revalidates. That cycle repeats while migration errors remain and retries are left. The claim
 * stops the same project from being cleaned or prompted for twice, and a declined prompt or a
 * failed confirmed run clears it so a later validation can try again.
 */
using System.Runtime.InteropServices;
using UiPath.Analyzer.Shared.Interfaces;
using UiPath.Models;
using UiPath.Shared;
using UiPath.Shared.EnumerableExtensions;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Utils;
using UiPath.Studio.Plugin.Workflow.Contracts.Project;
using UiPath.Studio.Plugin.Workflow.Contracts.TextExpressionCleanup;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis.UnusedPackagesResolver.Models;
using UiPath.Studio.Project.Client.Ipc.Services;
using UiPath.Studio.Plugin.Workflow.TextExpressionCleanup.Models;
using LocalizationResources = UiPath.Studio.Plugin.Workflow.LocalizationResources;
using IWorkflowProjectModel = UiPath.Studio.Plugin.Workflow.Contracts.Project.IWorkflowProjectModel;


namespace UiPath.Studio.Plugin.Workflow.TextExpressionCleanup.Services;

internal class TextExpressionCleanupServiceShellEndpoint : TwoWayShellEndpointBase<ITextExpressionCleanupServiceShellEndpoint, ITextExpressionCleanupServiceProjectEndpoint>, ITextExpressionCleanupServiceShellEndpoint, IWorkflowsCleanupService
{
  /// <summary>
  /// Number of extra passes after the first: with 2, a project whose migration errors persist gets
  /// at most three cleanup and revalidation rounds before the last result is returned.
  /// </summary>
  private const int MaxRetries = 2;
  /// <summary>
  /// Project for which a cleanup run has been claimed, compared by reference with the current
  /// project so each opened project is handled once until the claim is cleared.
  /// </summary>
  private IProject? _cleanedProject;
  private readonly IValidationErrorsParser _validationErrorsParser;
  private readonly IProjectService _projectService;
  private readonly IProjectValidationService _projectValidationService;
  private readonly ILoadingFormService _loadingFormService;
  private readonly IEnumerableExtensions _enumerableExtenions;
  private readonly IAnalyzerStateService _analyzerStateService;
  private readonly IOutputLoggerService _outputLoggerService;
  private readonly IMessageBoxService _messageBoxService;
  /// <summary>
  /// Guards the check-and-set in SetCleanedProject so two concurrent triggers cannot both claim the
  /// same project.
  /// </summary>
  private readonly object _inProgressLock = new object();

  public TextExpressionCleanupServiceShellEndpoint(
    IProjectProcessController processController,
    IValidationErrorsParser validationErrorsParser,
    IProjectService projectService,
    IProjectValidationService projectValidationService,
    ILoadingFormService loadingFormService,
    IEnumerableExtensions enumerableExtenions,
    IAnalyzerStateService analyzerStateService,
    IOutputLoggerService outputLoggerService,
    IMessageBoxService messageBoxService)
    : base(processController)
  {
    _validationErrorsParser = validationErrorsParser;
    _projectService = projectService;
    _projectValidationService = projectValidationService;
    _loadingFormService = loadingFormService;
    _enumerableExtenions = enumerableExtenions;
    _analyzerStateService = analyzerStateService;
    _outputLoggerService = outputLoggerService;
    _messageBoxService = messageBoxService;

    // Lets validations started elsewhere trigger an automatic cleanup prompt;
    // ValidateWorkflowsAsync detaches this handler while its own validation runs.
    _projectValidationService.ValidationCompleted += ProjectValidationService_ValidationCompleted;
  }

  private IWorkflowProjectModel? CurrentProject => _projectService.CurrentProject as IWorkflowProjectModel;
  /// <summary>
  /// Also true when no project is open and nothing is claimed, since both sides are null, so
  /// SetCleanedProject then refuses the claim.
  /// </summary>
  private bool IsProjectCleaned => _cleanedProject == CurrentProject;

  public async Task<ValidationOperationResult> ValidateWorkflowsAsync(bool isCancellable = true)
  {
    try
    {
      // Detached so this service's own validation does not re-enter the handler and start a nested
      // cleanup; the finally block reattaches it even if validation throws.
      _projectValidationService.ValidationCompleted -= ProjectValidationService_ValidationCompleted;
      // Heavy validation over all items produces the migration errors the parser turns into fixes;
      // project items are not refreshed.
      var settings = new ValidationSettings
      {
        IsHeavyValidation = true,
        ValidateAllItems = true,
        IsCancellable = isCancellable,
        RefreshProjectItems = false
      };
      return (await _projectValidationService.ValidateProjectAsync(settings)).Item1;
    }
    finally
    {
      _projectValidationService.ValidationCompleted += ProjectValidationService_ValidationCompleted;
    }
  }

  public async Task<ValidationOperationResult?> CleanupWorkflowsAsync()
  {
    try
    {
      // Returns null without doing any work if this project is already claimed; a successful run
      // leaves the claim in place.
      if (!SetCleanedProject())
        return null;

      // Runs without cancellation and returns only the final validation result, which is null when
      // a step failed or was cancelled.
      return (await CleanupWorkflowsWithPrevalidation(MaxRetries, isCancellable: false)).Item2;
    }
    catch (Exception e)
    {
      e.Trace();
      ResetCleanedProject();
      return null;
    }
  }

  public async Task CleanupWorkflowsWithConfirmationAsync(IReadOnlyCollection<string> errors)
  {
    // Proceeds only when the supplied error strings contain migration errors and no run has
    // claimed this project yet.
    if (IsProjectCleaned || !_validationErrorsParser.HasMigrationErrors(errors))
      return;

    if (!SetCleanedProject())
      return;

    if (!ShouldCleanup(LocalizationResources.strings.ProjectCleanup_DependenciesAndImports_Confirmation))
    {
      ResetCleanedProject();
      return;
    }

    // Item1 is false on failure or cancellation, and the claim is then dropped so the prompt may
    // appear again.
    if (!(await CleanupWorkflowsWithPrevalidation(MaxRetries, isCancellable: true)).Item1)
      ResetCleanedProject();
  }

  public async Task CleanupValidWorkflowsAsync()
  {
    // Passing no validation result leaves the choice of fixes to the parser; this path neither
    // claims the project nor asks the user.
    await CleanupWorkflows(validationResult: null, isCancellable: true);
  }

  private bool SetCleanedProject()
  {
    lock (_inProgressLock)
    {
      if (IsProjectCleaned)
        return false;

      _cleanedProject = CurrentProject;
      return true;
    }
  }

  private void ResetCleanedProject()
  {
    _cleanedProject = null;
  }

  private async Task<(bool, ValidationOperationResult)> CleanupWorkflowsWithPrevalidation(int maxRetries, bool isCancellable)
  {
    // Validates first so the parser has current errors to derive fixes from.
    var validationResult = await ValidateWorkflowsAsync(isCancellable);
    return await CleanupWorkflowsWithValidationResult(validationResult, maxRetries, isCancellable);
  }

  private async Task<bool> CleanupWorkflows(ValidationOperationResult? validationResult, bool isCancellable)
  {
    try
    {
      // A cancelled validation yields failure without applying any fix.
      if (validationResult?.ValidationOperationStatus == ValidationOperationStatus.Cancelled)
        return false;

      // The analyzer must be ready before fixes are derived; if its initialization does not
      // succeed, the run fails.
      if (!await _analyzerStateService.WaitForInitialization())
        return false;

      var cleanupFixes = _validationErrorsParser.GetProjectCleanupFixes(CurrentProject, validationResult);
      // Nothing to fix counts as success, so callers move straight on to revalidation.
      if (!cleanupFixes.Any())
        return true;

      // Shared by the loading form and every remote call, so cancelling the form reaches each
      // per-workflow cleanup in the project process.
      using var cts = new CancellationTokenSource();

      // Run by the loading form, which supplies the progress callback.
      async Task<bool> Cleanup(ProgressChangedDelegate onProgressChanged)
      {
        // Progress is reported as done items over the number of fixes.
        var progressTracker = new ProgressTracker(onProgressChanged, cleanupFixes.Count);

        async Task CleanupWorkflow(WorkflowCleanupFix fix)
        {
          try
          {
            var analyzeResult = await RemoteExecute(s => s.CleanupWorkflow(fix.WorkflowFilePath, fix.ReferencesNames, cts.Token), nameof(CleanupWorkflows));

            if (analyzeResult?.UnavailableNamespaces?.Any() == true)
            {
              // For example, namespaces A and B are logged as A, and B on separate lines after the
              // file path and message.
              var unavailableNamespaces = string.Join(",\n", analyzeResult.UnavailableNamespaces);
              _outputLoggerService.Log(new(
                $"{fix.WorkflowFilePath} {LocalizationResources.strings.Publish_TextExpressionCleanup_CleanupLogMessage}{Environment.NewLine}{unavailableNamespaces}",
                LogLevel.Info));
            }
          }
          finally
          {
            // Counted in finally so progress still reaches the total when a single workflow's
            // cleanup throws.
            progressTracker.IncrementDoneItems();
          }
        }
        // Fixes run concurrently; an exception escaping the parallel run reaches the outer catch
        // and yields false.
        await _enumerableExtenions.ProcessInParallel(cleanupFixes, CleanupWorkflow);
        return true;
      }

      // The form's boolean result is not inspected; reaching the next line counts as success.
      await _loadingFormService.ShowLoadingForm<bool>(LocalizationResources.strings.ProjectCleanup_CleaningDependenciesAndImports, Cleanup, cts, cancellable: true, isCancellable); 
      return true;
    }
    catch (Exception e)
    {
      e.Trace();
      return false;
    }
  }

  /// <summary>
  /// Returns whether the run succeeded plus the last validation result, which is null whenever the
  /// flag is false.
  /// </summary>
  private async Task<(bool, ValidationOperationResult)> CleanupWorkflowsWithValidationResult(
    ValidationOperationResult? validationResult,
    int maxRetries,
    bool isCancellable)
  {
    try
    {
      if (!await CleanupWorkflows(validationResult, isCancellable))
        return (false, null);

      // Revalidates to check whether the cleanup removed the migration errors.
      validationResult = await ValidateWorkflowsAsync(isCancellable);

      if (validationResult.ValidationOperationStatus == ValidationOperationStatus.Cancelled)
        return (false, null);

      // Recurses with one fewer retry; once retries reach zero, the latest result is returned as
      // success even if migration errors remain.
      if (_validationErrorsParser.HasMigrationErrors(validationResult) && maxRetries > 0)
      {
        maxRetries--;

        return await CleanupWorkflowsWithValidationResult(validationResult, maxRetries, isCancellable);
      }

      return (true, validationResult);
    }
    catch (Exception e)
    {
      e.Trace();
      return (false, null);
    }
  }

  private bool ShouldCleanup(string confirmationMessage)
  {
    // No open project is treated the same as a refusal.
    if (CurrentProject == null)
      return false;

    return Confirm(confirmationMessage);
  }

  private bool Confirm(string confirmationMessage)
  {
    // An empty message skips the prompt and counts as consent.
    if (string.IsNullOrEmpty(confirmationMessage))
      return true;

    // ShowQuestion returns a nullable answer; only true confirms, while null or false declines.
    return _messageBoxService.ShowQuestion(confirmationMessage, LocalizationResources.strings.ProjectCleanup_DependenciesAndImports_Title) == true;
  }

  private async Task ProjectValidationService_ValidationCompleted(object sender, ValidationOperationResult validationResult)
  {
    // A claimed project is not prompted about again until the claim is cleared.
    if (IsProjectCleaned)
      return;

    // Projects targeting the legacy framework are left untouched.
    if (CurrentProject!.TargetFramework == TargetFramework.Legacy)
      return;

    if (!_validationErrorsParser.HasMigrationErrors(validationResult))
      return;

    // Checked again under the lock, because another trigger may have claimed the project after the
    // early check.
    if (!SetCleanedProject())
      return;

    // After consent, the incoming result is reused when it covers a validated project; otherwise a
    // fresh validation runs before the cleanup.
    if (!ShouldCleanup(LocalizationResources.strings.ProjectCleanup_DependenciesAndImports_Confirmation))
    {
      ResetCleanedProject();
      return;
    }

    (bool succeeded, _) = validationResult.IsProjectValidated
      ? await CleanupWorkflowsWithValidationResult(validationResult, MaxRetries, isCancellable: true)
      : await CleanupWorkflowsWithPrevalidation(MaxRetries, isCancellable: true);

    if (!succeeded)
      ResetCleanedProject();
  }
}
