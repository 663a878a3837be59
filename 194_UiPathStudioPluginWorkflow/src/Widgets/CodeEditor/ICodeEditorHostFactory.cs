namespace UiPath.Studio.Plugin.Workflow.Widgets.CodeEditor;

/// <summary>
/// Produces an <see cref="ICodeEditorHost"/> for a given language.
/// </summary>
public interface ICodeEditorHostFactory
{
    /// <summary>
    /// Matches reports whether an existing host can be reused for the given language id.
    /// </summary>
    ICodeEditorHost Create(string languageId);
    bool Matches(ICodeEditorHost host, string languageId);
}
