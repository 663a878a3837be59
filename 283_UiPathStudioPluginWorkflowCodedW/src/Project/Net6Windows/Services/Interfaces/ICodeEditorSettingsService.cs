using ActiproSoftware.Windows.Controls.SyntaxEditor;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Services.Interfaces;

public interface ICodeEditorSettingsService
{
    /// <summary>
    /// Initialize settings for a given EditorView.
    /// </summary>
    /// <param name="syntaxEditor">WPF EditorView to configure.</param>
    void InitializeSettings(SyntaxEditor syntaxEditor);

    
    /// <summary>
    /// Pairs with InitializeSettings: remove an editor from the cache once it is no longer used.
    /// </summary>
    void RemoveSyntaxEditorFromCache(SyntaxEditor syntaxEditor);
}
