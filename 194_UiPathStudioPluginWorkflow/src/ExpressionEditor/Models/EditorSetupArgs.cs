using UiPath.Project;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.Models;

/// <summary>
/// What an expression editor instance is built for: the language of its text and the tools it
/// offers. Fixed for the instance's life; what changes per edit is in <see cref="EditorConfig"/>.
/// </summary>
public sealed class EditorSetupArgs
{
    public ExpressionLanguage ExpressionLanguage { get; set; }

    /// <summary>Whether the editor offers to create a variable from its text.</summary>
    public bool SupportsVariablesManagement { get; set; }

    /// <summary>Whether the editor may open the advanced (expanded) expression tool windows.</summary>
    public bool SupportsAdvancedToolWindows { get; set; }

    /// <summary>The text is a method body (code), not a single expression.</summary>
    public bool UseCodeEditorLanguage { get; set; }
}
