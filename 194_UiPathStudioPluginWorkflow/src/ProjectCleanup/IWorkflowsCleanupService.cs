/*
 * Contract to validate workflows, which is cancellable by default, or to clean them up. Both
 * operations asynchronously return a validation operation result.
 */
using System.Threading.Tasks;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.ProjectCleanup
{
    public interface IWorkflowsCleanupService
    {
        Task<ValidationOperationResult> ValidateWorkflowsAsync(bool isCancellable = true);
        Task<ValidationOperationResult> CleanupWorkflowsAsync();
    }
}
