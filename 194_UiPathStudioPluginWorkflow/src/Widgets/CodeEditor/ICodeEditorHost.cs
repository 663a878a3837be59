/*
 * Disposable host that exposes a SyntaxEditor and its containing element, opens from a config,
 * gets and sets text, and signals edits and commits.
 */
using System;
using System.Windows;
using ActiproSoftware.Windows.Controls.SyntaxEditor;

namespace UiPath.Studio.Plugin.Workflow.Widgets.CodeEditor;

public interface ICodeEditorHost : IDisposable
{
    SyntaxEditor Editor { get; }
    FrameworkElement HostControl { get; }
    void Open(CodeEditorHostConfig config);
    string GetText();
    void SetText(string text);
    event EventHandler TextChanged;
    event EventHandler TextCommitted;
}
