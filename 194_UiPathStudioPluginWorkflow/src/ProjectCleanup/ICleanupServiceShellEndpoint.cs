/*
 * Shell-side cleanup contract. On top of the base cleanup service, it adds an asynchronous
 * confirmation-driven cleanup that takes lists of errors and imports.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.Contracts.TextExpressionCleanup;

namespace UiPath.Studio.Plugin.Workflow.ProjectCleanup
{
    internal interface ICleanupServiceShellEndpoint : ICleanupService
    {
        Task CleanupWorkflowsWithConfirmationAsync(IReadOnlyCollection<string> errors, IReadOnlyCollection<string> imports);
    }
}
