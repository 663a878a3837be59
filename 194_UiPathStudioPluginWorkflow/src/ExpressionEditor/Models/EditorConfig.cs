namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.Models;

/// <summary>
/// One opening of an expression editor: its text, the hidden header and footer that wrap the text
/// into valid code of the language, its size limits and its look.
/// </summary>
public sealed class EditorConfig
{
    public string InitialText { get; set; } = string.Empty;

    public bool IsMultiLine { get; set; }

    /// <summary>The most lines the editor grows to; 0 leaves it unbounded.</summary>
    public int MaxLines { get; set; }

    /// <summary>Shown in a popup: Enter commits only a single-line editor, Escape cancels.</summary>
    public bool IsPopup { get; set; }

    /// <summary>Code before the text (not shown, not edited).</summary>
    public string Header { get; set; } = string.Empty;

    /// <summary>Code after the text (not shown, not edited).</summary>
    public string Footer { get; set; } = string.Empty;

    /// <summary>The variables in scope, which the create variable command adds to; null offers none.</summary>
    public IVariablesSession VariablesSession { get; set; }

    public string Watermark { get; set; }

    public bool WatermarkAtTop { get; set; }

    public bool IsEnabled { get; set; } = true;
}
