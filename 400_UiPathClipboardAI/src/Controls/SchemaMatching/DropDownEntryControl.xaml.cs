/*
 * Drop-down entry control with an IsSelected dependency property. While the mouse is over an
 * entry, the control asks that entry's DropDownEntryViewModel to highlight its source, and it
 * clears the highlight when the mouse leaves.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UiPath.ClipboardAI.ViewModels;

namespace UiPath.ClipboardAI.Controls.SchemaMatching;

internal partial class DropDownEntryControl
{
    public static readonly DependencyProperty IsSelectedProperty =
        DependencyProperty.Register(nameof(IsSelected), typeof(bool), typeof(DropDownEntryControl));

    public DropDownEntryControl()
    {
        InitializeComponent();
    }

    public bool IsSelected
    {
        get => (bool)GetValue(IsSelectedProperty);
        set => SetValue(IsSelectedProperty, value);
    }

    private void OnDropDownEntryMouseEnter(object sender, MouseEventArgs e)
    {
        // Senders whose DataContext is not a DropDownEntryViewModel are ignored, so the enter and
        // leave handlers need no null checks.
        if (((FrameworkElement)sender).DataContext is DropDownEntryViewModel viewModel)
        {
            viewModel.HighlightSource(true);
        }
    }

    private void OnDropDownEntryMouseLeave(object sender, MouseEventArgs e)
    {
        if (((FrameworkElement)sender).DataContext is DropDownEntryViewModel viewModel)
        {
            viewModel.HighlightSource(false);
        }
    }
}
