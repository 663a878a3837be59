/*
 * Adapts a WPF DragEventArgs to IDragEventArgs. Handled reads and writes straight through to the
 * wrapped args, GetData looks up drag data by format name, and Unwrap returns the original object
 * for code that needs the WPF type.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using UiPath.Studio.App.Desktop.Utilities;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling;

[ExcludeFromCodeCoverage]
public sealed class DragEventArgsWrapper : IDragEventArgs
{
    private readonly DragEventArgs _args;

    public DragEventArgsWrapper(DragEventArgs args)
    {
        _args = args;
    }

    public bool Handled
    {
        get => _args.Handled;
        set => _args.Handled = value;
    }

    public object? GetData(string format)
    {
        return _args.Data.TryGetData(format);
    }

    public DragEventArgs Unwrap()
    {
        return _args;
    }
}
