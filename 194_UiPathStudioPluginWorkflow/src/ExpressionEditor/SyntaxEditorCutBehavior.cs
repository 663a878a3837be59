using System.Windows.Input;
using ActiproSoftware.Windows.Controls.SyntaxEditor;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor;

/// <summary>
/// Keeps Cut (Ctrl+X, or the Cut command) inside a code editor hosted in the workflow designer: the
/// editor cuts its selected text, and with nothing to cut the command stops at the editor instead of
/// reaching the designer around it, which would cut the selected activity.
/// </summary>
public static class SyntaxEditorCutBehavior
{
    public static void Attach(SyntaxEditor editor)
    {
        editor.CommandBindings.Add(new CommandBinding(ApplicationCommands.Cut,
            (_, e) =>
            {
                if (CanCut(editor))
                {
                    editor.Cut();
                }
                e.Handled = true;
            },
            (_, e) =>
            {
                e.CanExecute = CanCut(editor);
                e.Handled = true;
            }));
        editor.PreviewKeyDown += (_, e) =>
        {
            if (e.Key == Key.X && Keyboard.Modifiers == ModifierKeys.Control && !CanCut(editor))
            {
                e.Handled = true;
            }
        };
    }

    private static bool CanCut(SyntaxEditor editor) => !editor.IsReadOnly && editor.SelectionLength > 0;
}
