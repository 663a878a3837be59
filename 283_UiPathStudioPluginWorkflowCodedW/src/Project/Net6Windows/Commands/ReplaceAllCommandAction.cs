/*
 * An editor action that starts find and replace by passing the view's selected text to the
 * code-file project endpoint, with true as the second argument, whose meaning is defined by that
 * endpoint.
 */
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Commands;

internal class ReplaceAllCommandAction : EditActionBase
{
    private readonly ICodeFileProjectEndpoint _codeFileShellService;

    public ReplaceAllCommandAction(ICodeFileProjectEndpoint codeFileShellService)
        : base(nameof(ReplaceAllCommandAction))
    {
        _codeFileShellService = codeFileShellService;
    }

    public override void Execute(IEditorView view) => _codeFileShellService.OnStartFindAndReplace(view.SelectedText, true);
}
