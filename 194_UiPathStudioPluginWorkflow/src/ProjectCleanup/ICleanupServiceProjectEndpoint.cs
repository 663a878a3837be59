/*
 * IPC endpoint contract, including the shared handshake. It cleans one workflow file given its
 * missing references, with cancellation and an analysis result, and it cleans workflows after
 * confirmation from lists of errors and imports.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.Ipc.Shared;
using UiPath.Studio.Plugin.Workflow.Contracts.CodeAnalysis;

namespace UiPath.Studio.Plugin.Workflow.ProjectCleanup
{
    internal interface ICleanupServiceProjectEndpoint : IIpcHandshake
    {
        Task<ReferencesAnalyzeResult> CleanupWorkflow(string workflowFilePath, IReadOnlyCollection<string> missingReferences, CancellationToken cancellationToken);
        Task CleanupWorkflowsWithConfirmation(IReadOnlyCollection<string> errors, IReadOnlyCollection<string> imports);
    }
}
