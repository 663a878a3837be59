using System.Collections.Generic;
using System.Windows;
using ActiproSoftware.Windows.Controls.SyntaxEditor;

namespace UiPath.Studio.Plugin.Workflow.Widgets.CodeEditor;

/// <summary>
/// Snapshot of the per-instance configuration the host editor needs when it is opened.
/// Fields are init-only so callers can't mutate the config out from under an
/// in-flight <c>Open</c> call.
/// </summary>
public sealed class CodeEditorHostConfig
{
    /// <summary>Initial buffer content the host editor should display.</summary>
    public string Text { get; init; } = string.Empty;

    /// <summary>
    /// Syntax-language id, e.g. <c>csharp</c> or <c>vbnet</c>.
    /// Adapters that don't care about a given language ignore it.
    /// </summary>
    public string LanguageId { get; init; }

    /// <summary>
    /// Watermark (placeholder) rendered while the document is empty.
    /// </summary>
    public string Watermark { get; init; }

    /// <summary>
    /// Arguments exposed to .NET adapters — drive the parameter-list portion of the
    /// method-body header.
    /// </summary>
    public IReadOnlyList<CodeArgument> Arguments { get; init; }

    /// <summary>
    /// Namespace names the .NET adapters should pre-import as part of the method-body
    /// header. May be null.
    /// </summary>
    public IReadOnlyCollection<string> ImportedNamespaces { get; init; }
}
