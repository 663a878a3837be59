/*
 * Internal contract that cleans one workflow file, given its missing references, and returns a
 * references analysis result, cancellable by token.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis.UnusedPackagesResolver.Models;
using UiPath.Studio.Plugin.Workflow.Contracts.CodeAnalysis;

namespace UiPath.Studio.Plugin.Workflow.TextExpressionCleanup
{
    internal interface ICleanupWorkflow
    {
        Task<ReferencesAnalyzeResult> Clean(string workflowFilePath, IReadOnlyCollection<string> missingReferences,
            CancellationToken cancellationToken);
    }
}
