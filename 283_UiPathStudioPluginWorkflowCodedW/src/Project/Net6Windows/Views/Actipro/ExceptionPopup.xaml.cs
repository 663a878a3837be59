/*
 * Shows a draggable popup with an exception's type and message just below and right of a character
 * in the code editor. The constructor places it relative to the editor at that character's bounds,
 * offsets it by zoom-scaled amounts, and subscribes to the main window's StateChanged event.
 * Dispose removes that subscription. A popup open when the window is minimized is hidden without
 * disposal and reopened on restore, because the window handler sets flags the Closed handler
 * reads. Dragging is tracked with a flag and a grab offset between mouse down, move and up, with
 * the mouse captured during the drag.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls.Rendering;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using UiPath.Studio.Plugin.Workflow.Shared.CodedWorkflows.Models;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Views.Actipro
{
    /// <summary>
    /// Interaction logic for ExceptionPopup.xaml
    /// </summary>
    public partial class ExceptionPopup : UserControl
    {
        /// <summary>
        /// Two-way by default, so a binding to IsOpen writes open/close changes back to its source.
        /// </summary>
        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(nameof(IsOpen), typeof(bool), typeof(ExceptionPopup),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty ExceptionTypeProperty = DependencyProperty.Register(nameof(ExceptionType), typeof(string),
            typeof(ExceptionPopup), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty ExceptionTextProperty = DependencyProperty.Register(nameof(ExceptionText), typeof(string),
            typeof(ExceptionPopup), new PropertyMetadata(string.Empty));

        /// <summary>
        /// True only between a left-button press and release on the drag border.
        /// </summary>
        private bool _isDragging;

        /// <summary>
        /// Grab point inside the drag border, recorded at mouse down.
        /// </summary>
        private Point _offset;

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        public string ExceptionType
        {
            get { return (string)GetValue(ExceptionTypeProperty); }
            set { SetValue(ExceptionTypeProperty, value); }
        }

        public string ExceptionText
        {
            get { return (string)GetValue(ExceptionTextProperty); }
            set { SetValue(ExceptionTextProperty, value); }
        }

        /// <summary>
        /// Cleared only when minimizing hides the popup, so the next Closed event skips disposal;
        /// Closed then sets it back to true.
        /// </summary>
        private bool _shouldDispose = true;

        /// <summary>
        /// Marks a popup hidden by minimizing so that restoring the window reopens it.
        /// </summary>
        private bool _hiddenWithWindow;
        
        public ExceptionPopup(CodeExceptionRecord codeException, IEditorView view, int offsetStart)
        {
            InitializeComponent();

            // Character bounds are converted from text-area coordinates into the editor's,
            // matching the editor being the placement target.
            var bounds = ((ITextView)view).TransformFromTextArea(view.GetCharacterBounds(offsetStart).Rect);
            // Offsets scale with zoom. Example: at zoom 1.5 the popup moves 15 right and 30 down
            // from the character.
            bounds.X += (10 * ((ITextView)view).SyntaxEditor.ZoomLevel);
            bounds.Y += (20 * ((ITextView)view).SyntaxEditor.ZoomLevel);

            ExceptionPopupControl.PlacementTarget = ((ITextView)view).SyntaxEditor;
            ExceptionPopupControl.Placement = PlacementMode.Relative;
            ExceptionPopupControl.PlacementRectangle = bounds;

            // The message is wrapped in single quotes and the type gets a trailing colon. Example:
            // "Boom" from an InvalidOperationException shows as "InvalidOperationException:" and
            // "'Boom'".
            ExceptionText = "'" + codeException.Message + "'";

            ExceptionType = codeException.ExceptionTypeName + ":";
            // This subscription keeps the popup reachable from the main window until Dispose
            // removes it.
            Application.Current.MainWindow.StateChanged += MainWindow_StateChanged;
        }

        private void DraggableBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == System.Windows.Input.MouseButton.Left)
            {
                _isDragging = true;
                _offset = e.GetPosition(DraggableBorder);
                // Capturing the mouse keeps move and up events coming to the border even when the
                // pointer leaves it during a drag.
                Mouse.Capture(DraggableBorder);
            }
        }

        public void Show()
        {
            IsOpen = true;
        }

        public void Close()
        {
            IsOpen = false;
            // Closing may also raise the popup's Closed event and call Dispose a second time;
            // removing a handler that is no longer attached has no effect.
            Dispose();
        }

        public void Dispose()
        {
            // Without a main window there is no subscription to remove.
            var window = Application.Current.MainWindow;
            if (window != null)
            {
                window.StateChanged -= MainWindow_StateChanged;
            }
        }

        private void DraggableBorder_MouseMove(object sender, MouseEventArgs e)
        {
            if (_isDragging)
            {
                // The pointer is measured in the border's parent, and the grab offset is
                // subtracted before the difference is added to the popup's offsets.
                var currentPoint = e.GetPosition(DraggableBorder.Parent as UIElement);

                double deltaX = currentPoint.X - _offset.X;
                double deltaY = currentPoint.Y - _offset.Y;

                ExceptionPopupControl.HorizontalOffset += deltaX;
                ExceptionPopupControl.VerticalOffset += deltaY;
            }
        }

        private void DraggableBorder_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == System.Windows.Input.MouseButton.Left)
            {
                _isDragging = false;
                // Passing null releases the capture taken at mouse down.
                Mouse.Capture(null);
            }
        }

        /// <summary>
        /// Minimizing the main window hides an open popup without disposing it; restoring the window
        /// shows it again.
        /// </summary>
        private void MainWindow_StateChanged(object sender, System.EventArgs e)
        {
            // Events from anything other than a Window are ignored.
            if (!(sender is Window window))
            {
                return;
            }

            if (window.WindowState == WindowState.Minimized)
            {
                if (IsOpen)
                {
                    _hiddenWithWindow = true;
                    _shouldDispose = false;
                    IsOpen = false;
                }
            }
            else if (_hiddenWithWindow)
            {
                _hiddenWithWindow = false;
                IsOpen = true;
            }
        }

        /// <summary>
        /// Disposes on ordinary closes. Resetting the flag afterwards means a hide caused by
        /// minimizing skips disposal only once.
        /// </summary>
        private void ExceptionPopupControl_Closed(object sender, System.EventArgs e)
        {
            if (_shouldDispose)
            {
                Dispose();
            }

            _shouldDispose = true;
        }
    }
}
