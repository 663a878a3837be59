using System.Collections.Generic;
using System.Threading.Tasks;

namespace UiPath.Studio.Plugin.Workflow.Contracts.TextExpressionCleanup
{
    /// <summary>
    /// What the project process's text expression cleanup asks of the shell: to clean the
    /// project's workflows once the user confirms, for the validation errors given.
    /// </summary>
    public interface ITextExpressionCleanupServiceShellEndpoint
    {
        Task CleanupWorkflowsWithConfirmationAsync(IReadOnlyCollection<string> errors);
    }
}
