/*
 * Project-side IPC endpoint, extending IIpcHandshake, that cleans one workflow against its missing
 * references and returns the analysis. It can also clean workflows with confirmation from a
 * collection of error strings.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis.UnusedPackagesResolver.Models;
using UiPath.Studio.Ipc.Shared;
using UiPath.Studio.Plugin.Workflow.Contracts.CodeAnalysis;

namespace UiPath.Studio.Plugin.Workflow.TextExpressionCleanup
{
    internal interface ITextExpressionCleanupServiceProjectEndpoint : IIpcHandshake
    {
        Task<ReferencesAnalyzeResult> CleanupWorkflow(string workflowFilePath, IReadOnlyCollection<string> missingReferences, CancellationToken cancellationToken);

        Task CleanupWorkflowsWithConfirmation(IReadOnlyCollection<string> errors);
    }
}
