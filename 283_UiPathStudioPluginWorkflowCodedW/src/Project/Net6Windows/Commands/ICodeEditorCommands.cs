/*
 * Exposes editor commands as Actipro SyntaxEditor edit actions, each through its own read-only
 * property, plus one combined sequence. Implementers supply the concrete actions.
 */
using ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation;
using System.Collections.Generic;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Commands;

internal interface ICodeEditorCommands
{
    EditActionBase GoToDefinitionCommand { get; }
    EditActionBase ToggleBreakpointCommand { get; }
    EditActionBase FindAllReferencesCommand { get; }
    EditActionBase GoToLineCommand { get; }
    EditActionBase ShowCodeDocumentationCommand { get; }
    EditActionBase RenameCommand { get; }
    EditActionBase FormatDocumentCommand { get; }
    EditActionBase OpenActionsAndRefactoringCommand { get; }
    EditActionBase GenerateCodeCommand { get; }
    EditActionBase FindAllCommand { get; }
    EditActionBase ReplaceAllCommand { get; }
    EditActionBase GoToImplementationCommand { get; }
    /// <summary>
    /// This is a single enumerable of edit actions, offered alongside the named properties above.
    /// The interface does not state whether it holds every one of them.
    /// </summary>
    IEnumerable<EditActionBase> EditorCommands { get; }
}
