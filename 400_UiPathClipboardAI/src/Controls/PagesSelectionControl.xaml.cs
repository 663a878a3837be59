/*
 * Code-behind for the page selection control, which drives a range view model's edit cycle from a
 * text block and a text box. Clicking the range text, or pressing Enter on it, turns on edit mode.
 * Leaving the text box applies the range, Escape resets it, and Tab or Enter hand focus back to
 * the window. Clicks on the error icon are swallowed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UiPath.Shared.Recorder.Design.Extensions;
using Image = System.Windows.Controls.Image;
using UserControl = System.Windows.Controls.UserControl;
using UiPath.ClipboardAI.ViewModels.PageSelection;

namespace UiPath.ClipboardAI.Controls
{
    /// <summary>
    /// Interaction logic for PagesSelectionControl.xaml
    /// </summary>
    public partial class PagesSelectionControl : UserControl
    {
        public PagesSelectionControl()
        {
            InitializeComponent();
        }

        private void OnKeyTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (!(sender is TextBox textBox))
            {
                return;
            }

            var viewModel = textBox.DataContext as RangePageSelectionOptionViewModel;

            switch (e.Key)
            {
                // Tab and Enter end editing by moving focus to the window rather than to the next
                // control, so the text box loses focus.
                case Key.Tab:
                case Key.Enter:
                    e.Handled = true;
                    SetFocusOnWindow();
                    break;
                case Key.Escape:
                    e.Handled = true;
                    // Escape is handled even when there is no range view model; in that case
                    // nothing is reset.
                    viewModel?.ResetRange();
                    break;
            }
        }

        private void OnRefRangeTxtBoxDataContextChanged(
            object sender,
            System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // When the text box is detached from its range view model (the new context is null),
            // the old model records its last valid range.
            if (e.NewValue == null && e.OldValue is RangePageSelectionOptionViewModel viewModel)
            {
                viewModel.UpdateLastValidRange();
            }
        }

        private void OnRefRangeTxtBoxLostFocus(object sender, RoutedEventArgs e)
        {
            if (sender is not TextBox textBox)
            {
                return;
            }

            if (textBox.DataContext is not RangePageSelectionOptionViewModel viewModel)
            {
                return;
            }

            viewModel.ApplyRange();
        }

        private void OnRangeTextBlockPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Handling the click in the preview phase keeps it from reaching the text block's own
            // handlers.
            e.Handled = true;
            OnRangeTextBlockGetFocus(sender);
        }

        private void OnErrorIconOnMouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void SetFocusOnWindow()
        {
            var parent = this.GetParent<Window>();
            // Makes the window the focused element of its own focus scope and then gives it
            // keyboard focus.
            System.Windows.Input.FocusManager.SetFocusedElement(parent, parent);
            Keyboard.Focus(parent);
        }

        private void OnRangeTextBlockPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter)
            {
                return;
            }

            OnRangeTextBlockGetFocus(sender);
            e.Handled = true;
        }

        private void OnRangeTextBlockGetFocus(object sender)
        {
            if (!(sender is TextBlock { DataContext: RangePageSelectionOptionViewModel viewModel }))
            {
                return;
            }

            viewModel.InEditMode = true;
        }
    }
}
