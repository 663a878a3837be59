/*
 * Moves the caret of the active view to a position: it scrolls the position into view, sets the
 * caret there, then focuses the view.
 */
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Utilities;

internal static class SyntaxEditorExtensions
{
    public static void SelectLocation(this SyntaxEditor syntaxEditor, TextPosition position)
    {
        syntaxEditor.ActiveView.Scroller.ScrollIntoView(position);
        syntaxEditor.ActiveView.Selection.CaretPosition = position;
        syntaxEditor.ActiveView.Focus();
    }
    
    /// <summary>
    /// The target is column 0 of the given line index.
    /// </summary>
    public static void SelectLocationLine(this SyntaxEditor syntaxEditor, int idxLine)
    {
        syntaxEditor.ActiveView.Scroller.ScrollIntoView(new TextPosition(new TextPosition(idxLine, 0)));
        syntaxEditor.ActiveView.Selection.CaretPosition = new TextPosition(new TextPosition(idxLine, 0));
        
        syntaxEditor.ActiveView.Focus();
    }
}
