using System.Diagnostics.CodeAnalysis;
using System.Windows;
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Input;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Actipro
{
    /// <summary>
    /// Maps clicks in the indicator margin to breakpoint changes; all other pointer notifications
    /// are ignored.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal class DebuggingPointerInputEventSink : IEditorViewPointerInputEventSink
    {
        private readonly IBreakpointDebuggingService _breakpointDebuggingService;

        public DebuggingPointerInputEventSink(IBreakpointDebuggingService breakpointDebuggingService)
        {
            _breakpointDebuggingService = breakpointDebuggingService;
        }

        /// <inheritdoc/>
        void IEditorViewPointerInputEventSink.NotifyPointerEntered(IEditorView view, InputPointerEventArgs e)
        {
        }

        /// <inheritdoc/>
        void IEditorViewPointerInputEventSink.NotifyPointerExited(IEditorView view, InputPointerEventArgs e)
        {
        }

        /// <inheritdoc/>
        void IEditorViewPointerInputEventSink.NotifyPointerHovered(IEditorView view, InputPointerEventArgs e)
        {
        }

        /// <inheritdoc/>
        void IEditorViewPointerInputEventSink.NotifyPointerMoved(IEditorView view, InputPointerEventArgs e)
        {
        }

        /// <inheritdoc/>
        void IEditorViewPointerInputEventSink.NotifyPointerPressed(IEditorView view, InputPointerButtonEventArgs e)
        {
            this.OnViewPointerPressed(view, e);
        }

        /// <inheritdoc/>
        void IEditorViewPointerInputEventSink.NotifyPointerReleased(IEditorView view, InputPointerButtonEventArgs e)
        {
        }

        /// <inheritdoc/>
        void IEditorViewPointerInputEventSink.NotifyPointerWheel(IEditorView view, InputPointerWheelEventArgs e)
        {
        }

        /// <summary>
        /// Called after the <see cref="IEditorView"/> has received the Pointer Pressed notification.
        /// </summary>
        /// <param name="view">The <see cref="IEditorView"/> to which the notification applies.</param>
        /// <param name="e">An <see cref="InputPointerButtonEventArgs"/> that contains the event data.</param>
        protected virtual void OnViewPointerPressed(IEditorView view, InputPointerButtonEventArgs e)
        {
            // Only look at events that have not been handled by default implementation
            if (e == null || e.Handled) return;

            // Perform a hit test to find where the event occurred
            IHitTestResult result = view.SyntaxEditor.HitTest(e.GetPosition(view.VisualElement));

            // Inside indicator margin
            if (result.Type == HitTestResultType.ViewMargin && result.ViewMargin.Key == "Indicator" && result.ViewLine != null)
            {
                // Same flow as F9 in the editor wrapper: a breakpoint is toggled only when
                // RemoveBreakpoints returns true for the clicked line.
                bool isBreakpointRemoved = _breakpointDebuggingService.RemoveBreakpoints(view.SyntaxEditor.Document, result.ViewLine);
                if (isBreakpointRemoved)
                {
                    // The offset is taken from the hit-test snapshot so it matches the line that
                    // was clicked.
                    _breakpointDebuggingService.ToggleBreakpoint(view.SyntaxEditor.Document, new TextSnapshotOffset(result.Snapshot, result.ViewLine.FirstNonWhitespaceOffset), true, true);
                }
            }
        }
    }
}
