/*
 * Serves workflow text-expression cleanup on the project side of a two-way endpoint. For each
 * cleanup request it creates a cleaner that depends on the workflow's state. A workflow with an
 * open designer gets a cleaner bound to that designer, and any other workflow gets a cleaner for
 * closed files. Confirmation requests are not handled here; they are passed to the shell-side
 * endpoint through the proxy that the base class provides.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis.UnusedPackagesResolver.Models;
using UiPath.Studio.Plugin.Workflow.Contracts.TextExpressionCleanup;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;
using UiPath.Studio.Project.Client.Ipc.Services;
using UiPath.Studio.Plugin.Workflow.Contracts.CodeAnalysis;

namespace UiPath.Studio.Plugin.Workflow.TextExpressionCleanup.Services;

internal class TextExpressionCleanupServiceProjectEndpoint : TwoWayProjectEndpointBase<ITextExpressionCleanupServiceShellEndpoint>, ITextExpressionCleanupServiceProjectEndpoint
{
    private readonly IDesignerRepository _designerRepository;
    private readonly Func<ICleanupClosedWorkflow> _cleanupClosedWorkflowFactory;
    /// <summary>
    /// Takes the open designer so the cleaner can act on the workflow as loaded in that designer.
    /// </summary>
    private readonly Func<IWorkflowDesigner, ICleanupDesignerOpenedWorkflow> _cleanupDesignerOpenedWorkflowFactory;

    public TextExpressionCleanupServiceProjectEndpoint(IDesignerRepository designerRepository,
        Func<ICleanupClosedWorkflow> cleanupClosedWorkflowFactory,
        Func<IWorkflowDesigner, ICleanupDesignerOpenedWorkflow> cleanupDesignerOpenedWorkflowFactory)
    {
        _designerRepository = designerRepository;
        _cleanupClosedWorkflowFactory = cleanupClosedWorkflowFactory;
        _cleanupDesignerOpenedWorkflowFactory = cleanupDesignerOpenedWorkflowFactory;
    }

    public async Task<ReferencesAnalyzeResult> CleanupWorkflow(string workflowFilePath, IReadOnlyCollection<string> missingReferences, CancellationToken cancellationToken)
    {
        // A new cleaner is created per call, so no cleaner state is carried between requests.
        return await CreateCleanupWorkflow(workflowFilePath).Clean(workflowFilePath, missingReferences, cancellationToken);
    }

    public Task CleanupWorkflowsWithConfirmation(IReadOnlyCollection<string> errors)
    {
        // Sends the errors to the shell endpoint and finishes when that call finishes.
        return _proxy.CleanupWorkflowsWithConfirmationAsync(errors);
    }

    private ICleanupWorkflow CreateCleanupWorkflow(string filePath)
    {
        var designer = _designerRepository.GetDesignerByFilePath(filePath);
        // A null lookup means no designer is open for the path, so the closed-workflow factory is
        // used.
        ICleanupWorkflow cleanupWorkflow = designer is null
            ? _cleanupClosedWorkflowFactory()
            : _cleanupDesignerOpenedWorkflowFactory(designer);
        return cleanupWorkflow;
    }
}
