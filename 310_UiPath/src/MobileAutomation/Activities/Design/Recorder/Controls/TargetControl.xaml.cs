/*
 * Code-behind for the editor of one selection element, shown inside an expander and bound to the
 * view model's TargetViewModel. Expanding raises the Expanded event for the owner, and collapsing
 * can make the window shrink to its content height. Ending a thumb drag, losing text box focus and
 * releasing the mouse all lead to ApplyChanges, which forwards to the view model only while
 * auto-apply is on. The copy button shows a short-lived tooltip.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using ActiproSoftware.Windows.Controls;
using UiPath.MobileAutomation.Activities.Design.Contracts;
using UiPath.MobileAutomation.Properties;
using UiPath.Shared.Recorder.Design.Controls.Contracts;
using UiPath.Shared.Recorder.Design.ViewModels.Contracts;
using Rectangle = System.Windows.Shapes.Rectangle;

namespace UiPath.MobileAutomation.Activities.Design.Recorder.Controls
{
	internal partial class TargetControl : UserControl, ISelectionControl
	{
        /// <summary>
        /// Raised only on expand, never on collapse; the owning selection editor uses it to
        /// collapse the other controls.
        /// </summary>
        public event EventHandler Expanded;

        public ITargetEditorViewModel ViewModel { get; }

        public bool IsExpanded
        {
            get => Expander.IsExpanded;
            set => Expander.IsExpanded = value;
        }

        public bool _resizeWindowOnExpandChanged;

        /// <summary>
        /// The view model is linked back to this control, and DataContext is set before
        /// InitializeComponent so XAML bindings resolve against TargetViewModel from the start. A
        /// null view model throws ArgumentNullException.
        /// </summary>
        public TargetControl(ITargetEditorViewModel viewModel, bool resizeWindowOnExpandChanged = true)
        {
            ViewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
            ((IElementEditorControlViewModel)ViewModel).Control = this;
            _resizeWindowOnExpandChanged = resizeWindowOnExpandChanged;

            DataContext = viewModel.TargetViewModel;
            InitializeComponent();
        }

        private void InputFieldKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Marking Escape handled stops the key from routing further up the element tree.
                e.Handled = true;
            }
        }

        private void ExpanderOnExpanded(object sender, RoutedEventArgs e)
        {
            Expanded?.Invoke(this, EventArgs.Empty);
        }

        private void ExpanderOnCollapsed(object sender, RoutedEventArgs e)
        {
            if (_resizeWindowOnExpandChanged)
            {
                // Let the window fit its height to the collapsed content.
                Window.GetWindow(this)?.SetValue(Window.SizeToContentProperty, SizeToContent.Height);
            }
        }

        /// <summary>
        /// Created on first copy and reused afterwards, so repeated clicks move and reopen the same
        /// tooltip.
        /// </summary>
        private ToolTip _toolTip;

        private void CopyToClipboardOnClick(object sender, RoutedEventArgs e)
        {
            if (_toolTip == null)
            {
                _toolTip = new ToolTip
                {
                    Focusable = false,
                    Content = UiPath_MobileAutomation.CopiedToClipboardLabel
                };
            }

            _toolTip.PlacementTarget = sender as UIElement;
            _toolTip.IsOpen = true;

            // The continuation runs off the UI thread, so the close is marshalled back through
            // Dispatcher. Example: two clicks 600 ms apart mean the first delay closes the tooltip
            // 400 ms after the second click.
            Task.Delay(1000).ContinueWith(_ => Dispatcher?.Invoke(() => _toolTip.IsOpen = false));
        }

        private void ThumbOnDragCompleted(object sender, DragCompletedEventArgs e)
        {
            ApplyChanges();
        }

        private void TextBoxOnLostFocus(object sender, RoutedEventArgs e)
        {
            ApplyChanges();
        }

        private void TargetControlOnMouseUp(object sender, MouseButtonEventArgs e)
        {
            ApplyChanges();
        }

        private void ApplyChanges()
        {
            // When auto-apply is off, edits stay pending until ApplyChanges is called explicitly.
            if (ViewModel.TargetViewModel.EnableAutoApplyChanges)
            {
                ViewModel.TargetViewModel.ApplyChanges();
            }
        }
    }
}
