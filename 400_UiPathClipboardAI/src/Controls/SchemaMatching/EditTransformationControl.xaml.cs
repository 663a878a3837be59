/*
 * Code-behind for editing a transformation command bound to a TransformationsViewModel, through a
 * text box and a popup of example commands. The text box's binding is pushed to or pulled from the
 * source by hand. Enter, losing focus or picking an example commits the text with UpdateSource.
 * Escape either closes the popup or restores the bound text with UpdateTarget. Most paths then
 * move focus to RefFocusTargetTextBlock. After a commit or a removal, the view model's
 * RefreshTransformationAsync is started without being awaited.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using UiPath.ClipboardAI.Behaviors;
using UiPath.ClipboardAI.Themes.Apollo.Controls;
using UiPath.ClipboardAI.ViewModels;
using UiPath.Shared.Recorder.Design.Extensions;

namespace UiPath.ClipboardAI.Controls.SchemaMatching;

internal partial class EditTransformationControl
{
    public EditTransformationControl()
    {
        InitializeComponent();
        // Named elements are only set after InitializeComponent, so the behavior is attached after
        // it.
        BlurOnClickOutsideTextboxBehavior.Attach(RefTransformationTextBox, RefFocusTargetTextBlock);
    }

    private TransformationsViewModel? ViewModel => DataContext as TransformationsViewModel;

    private void OnTransformTextBoxPreviewKeyDown(object sender, KeyEventArgs e)
    {
        switch (e.Key)
        {
            case Key.Enter:
                e.Handled = true;
                ApplyTransformation();
                FocusNextElement();
                break;

            case Key.Escape:
                e.Handled = true;
                // Escape works in two steps. A visible popup is closed first and the typed text is
                // kept; a second Escape, with no popup, drops the uncommitted text by reloading it
                // from the source.
                if (ViewModel!.IsTransformationPopupVisible)
                {
                    ViewModel.ForceCloseTransformationPopup();
                }
                else
                {
                    RevertTransformation();
                    FocusNextElement();
                }
                break;

            case Key.Tab:
                // Tab is marked handled only when the popup is open, moving focus into it.
                // Otherwise e.Handled stays false, so WPF's own Tab handling still runs after
                // focus is moved.
                if (RefTransformationPopup.IsOpen)
                {
                    e.Handled = true;
                    Keyboard.Focus(RefPopupText);
                }
                else
                {
                    FocusNextElement();
                }
                break;
        }
    }

    private void OnTransformTextBoxTextChanged(object sender, TextChangedEventArgs e)
    {
        ViewModel?.RefreshTransformationPopupVisibility(((TextBox)sender).Text);
    }

    private void RemoveTransformationOnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        RemoveTransformation();
    }

    private void RemoveTransformationOnEnterKeyPressed(object sender, KeyEventArgs e)
    {
        if (e.Key != Key.Enter || sender is not ApolloIconButton)
        {
            return;
        }
        RemoveTransformation();
    }

    private void RemoveTransformation()
    {
        ViewModel!.TransformationCommand = string.Empty;
        ViewModel.RefreshTransformationAsync(forceTransform: false).DoNotAwait();
    }

    private void OnTransformationTextBlockMouseUp(object sender, MouseButtonEventArgs e)
    {
        ViewModel!.IsEditingTransformation = true;
    }

    private void OnTransformationTextBoxIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        var textBox = (TextBox)sender;
        // The IsLoaded check skips focusing when the text box becomes visible before it has
        // loaded.
        if (textBox.IsVisible && textBox.IsLoaded)
        {
            Keyboard.Focus(sender as IInputElement);
        }
    }

    private void OnTransformTextBoxLostFocus(object sender, RoutedEventArgs e)
    {
        // Focus moving into the popup is not a commit: the edit stays open so that an example in
        // the popup can still be picked.
        if (RefTransformationPopup.IsKeyboardFocusWithin || RefTransformationPopup.IsKeyboardFocused)
        {
            return;
        }
        ApplyTransformation();
        ViewModel!.IsEditingTransformation = false;
        ViewModel.RefreshTransformationAsync(forceTransform: false).DoNotAwait();
    }

    private void OnTransformExamplePreviewMouseLeftDown(object sender, MouseButtonEventArgs e)
    {
        e.Handled = true;
        SetTransformationExample(sender);
    }

    private void OnTransformExamplePreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key is not (Key.Enter or Key.Space))
        {
            return;
        }
        e.Handled = true;
        SetTransformationExample(sender);
    }

    private void SetTransformationExample(object sender)
    {
        var textBlock = ((FrameworkElement)sender).GetFirstChild<TextBlock>();
        RefTransformationTextBox.Text = textBlock.Text;
        ApplyTransformation();
        // Puts the caret at the end of the example text.
        RefTransformationTextBox.Select(RefTransformationTextBox.Text.Length, 0);
        FocusNextElement();
        ViewModel!.IsEditingTransformation = false;
        ViewModel.RefreshTransformationAsync(forceTransform: false).DoNotAwait();
    }

    private void OnTransformPopupPreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key is Key.Escape && ViewModel is not null)
        {
            ViewModel.ForceCloseTransformationPopup();
            Keyboard.Focus(RefTransformationTextBox);
            e.Handled = true;
        }
    }

    /// <summary>
    /// May be null when the Text property has no binding, hence the null-conditional calls in
    /// ApplyTransformation and RevertTransformation.
    /// </summary>
    private BindingExpression? GetTransformationBindingExpression()
    {
        return RefTransformationTextBox.GetBindingExpression(TextBox.TextProperty);
    }

    private void ApplyTransformation()
    {
        GetTransformationBindingExpression()?.UpdateSource();
    }

    private void RevertTransformation()
    {
        GetTransformationBindingExpression()?.UpdateTarget();
    }

    private void FocusNextElement()
    {
        Keyboard.Focus(RefFocusTargetTextBlock);
    }
}
