using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.Contracts.Services;
using UiPath.Studio.Plugin.Workflow.Shared.CodedWorkflows.Models;
using WorkflowEventArgs = UiPath.Studio.Plugin.Workflow.Services.Interfaces.WorkflowEventArgs;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Services;

/// <summary>
/// The shell's side of the code editor's IPC contract: the project process tells it when a code
/// document changes (it comes with the handshake of <see cref="ICodeFileProjectEndpoint"/>).
/// </summary>
public interface ICodeFileShellEndpoint
{
    Task<Void> OnCodeDocumentChanged(WorkflowEventArgs eventArgs);

    /// <summary>Opens the shell's find (or replace) in files, seeded with the editor's selection.</summary>
    Task<Void> OnStartFindAndReplace(string currentSelection, bool isReplace);

    /// <summary>Shows the references (or implementations) that the code editor found.</summary>
    Task<Void> OnNewFindCodeReferencesAvailable(CodedWorkflowFindAllReferencesEventArgs findResultsEventArgs);
}
