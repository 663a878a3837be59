/*
 * Contract for validating the current project's workflows and cleaning up their dependencies and
 * imports, with or without asking the user first.
 */
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.TextExpressionCleanup.Services;

public interface IWorkflowsCleanupService
{
  Task<ValidationOperationResult> ValidateWorkflowsAsync(bool isCancellable = false);
  Task<ValidationOperationResult> CleanupWorkflowsAsync();
  Task CleanupWorkflowsWithConfirmationAsync(IReadOnlyCollection<string> errors);
  Task CleanupValidWorkflowsAsync();
}
