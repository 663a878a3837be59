/*
 * Starts the project-wide find for the editor's current selection by passing it to the code-file
 * endpoint.
 */
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Commands;

internal class FindAllCommandAction : EditActionBase
{
    private readonly ICodeFileProjectEndpoint _codeFileShellService;

    public FindAllCommandAction(ICodeFileProjectEndpoint codeFileShellService) : base(nameof(FindAllCommandAction))
    {
        _codeFileShellService = codeFileShellService;
    }

    public override void Execute(IEditorView view)
    {
        // The selected text becomes the initial search text, and false is passed as the second
        // argument.
        _codeFileShellService.OnStartFindAndReplace(view.SelectedText, false);
    }
}
