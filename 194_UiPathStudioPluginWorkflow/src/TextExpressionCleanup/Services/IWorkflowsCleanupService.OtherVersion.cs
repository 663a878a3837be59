/*
 * Contract that validates workflows, cancellable unless IsCancellable is passed as false, and
 * cleans them up; both calls return a validation operation result.
 */
using System.Threading.Tasks;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.TextExpressionCleanup.Services
{
    public interface IWorkflowsCleanupService
    {
        Task<ValidationOperationResult> ValidateWorkflowsAsync(bool IsCancellable = true);

        Task<ValidationOperationResult> CleanupWorkflowsAsync();
    }
}
