/*
 * Wraps drag-event data behind an interface; Unwrap yields the WPF DragEventArgs.
 */
using System.Windows;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling;

public interface IDragEventArgs
{
    bool Handled { get; set; }

    object GetData(string format);

    DragEventArgs Unwrap();
}
