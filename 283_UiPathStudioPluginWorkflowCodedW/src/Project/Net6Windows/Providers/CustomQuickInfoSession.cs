using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation;
using ActiproSoftware.Windows.Input;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Providers
{
    /// <summary>
    /// Keeps a quick info tooltip open only while the pointer stays within a margin of its bounds.
    /// Every pointer callback except movement does nothing.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal class CustomQuickInfoSession : QuickInfoSession, IEditorViewPointerInputEventSink
    {
        #region Event Handlers
        public void NotifyPointerEntered(IEditorView? view, InputPointerEventArgs e)
        {
        }

        public void NotifyPointerExited(IEditorView? view, InputPointerEventArgs e)
        {
        }

        public void NotifyPointerHovered(IEditorView? view, InputPointerEventArgs e)
        {
        }

        public void NotifyPointerMoved(IEditorView? view, InputPointerEventArgs e)
        {
            // check if the pointer has moved outside of the bounds of the session
            if (Bounds.HasValue)
            {
                // Pointer events that do not wrap a MouseEventArgs never close the session.
                if (e.WrappedEventArgs is MouseEventArgs args)
                {
                    // Assumes the view is non-null whenever the event wraps a mouse event. The
                    // position is taken in the editor's coordinates, so Bounds must be in the same
                    // space.
                    var pos = args.GetPosition(view!.SyntaxEditor);

                    // expand the bounds by 20 (after a session is shown, before any invocation, the pointer can be too far away for the session to remain open, so we are adding some buffer to it)
                    if (!Rect.Inflate(Bounds.Value, 20, 20).Contains(pos))
                    {
                        // close the session
                        Close(false);
                    }
                }
            }
        }

        public void NotifyPointerPressed(IEditorView? view, InputPointerButtonEventArgs e)
        {
        }
        public void NotifyPointerReleased(IEditorView? view, InputPointerButtonEventArgs e)
        {
        }
        public void NotifyPointerWheel(IEditorView? view, InputPointerWheelEventArgs e)
        {
        }
        #endregion
    }
}
