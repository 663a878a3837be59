/*
 * Turns mouse movement over the application details area and its page-range button into a single
 * IsHover flag. Each change of that flag opens or closes the preview popup through commands on
 * SourcePreviewViewModel. Hover holds only while the pointer is over the details area but not the
 * page-range button, and while the control is not checked. A left click also clears it.
 */
using System.Windows;
using System.Windows.Input;

using UiPath.ClipboardAI.ViewModels.Ribbon.Steps.Default;

namespace UiPath.ClipboardAI.Controls.Ribbon.DefaultStep;

/// <summary>
/// Interaction logic for SourcePreviewControl.xaml
/// </summary>
internal partial class SourcePreviewControl
{
    /// <summary>
    /// The changed callback runs only when the value actually changes, so repeated false
    /// assignments don't resend ClosePopupCommand.
    /// </summary>
    public static readonly DependencyProperty IsHoverProperty = DependencyProperty.Register(nameof(IsHover), typeof(bool), typeof(SourcePreviewControl), new PropertyMetadata(false, OnIsHoverPropertyChanged));
    public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register(nameof(IsChecked), typeof(bool), typeof(SourcePreviewControl));

    private SourcePreviewViewModel? _viewModel;

    public SourcePreviewControl()
    {
        InitializeComponent();
        DataContextChanged += OnDataContextChanged;
    }
    
    /// <summary>
    /// This is to signal the hover visibility which is is visible even if popup is not open.
    /// </summary>
    public bool IsHover
    {
        get => (bool)GetValue(IsHoverProperty);
        set => SetValue(IsHoverProperty, value);
    }
    
    public bool IsChecked
    {
        get => (bool)GetValue(IsCheckedProperty);
        set => SetValue(IsCheckedProperty, value);
    }
    
    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        => _viewModel = DataContext as SourcePreviewViewModel;

    private void OnRefApplicationDetailsMouseEnter(object sender, MouseEventArgs e)
        => IsHover = !RefPageRangeButton.IsMouseOver && !IsChecked;
    
    private void OnRefApplicationDetailsMouseLeave(object sender, MouseEventArgs e)
        => IsHover = false;
    
    private void OnRefPageRangeButtonMouseEnter(object sender, MouseEventArgs e)
        => IsHover = false;
    
    /// <summary>
    /// For example, entering details sets IsHover to true and opens the popup. Moving onto the
    /// page-range button sets it to false and closes the popup. Moving back to details sets it to
    /// true again and reopens the popup.
    /// </summary>
    private void OnRefPageRangeButtonMouseLeave(object sender, MouseEventArgs e)
        => IsHover = RefApplicationDetails.IsMouseOver && !IsChecked;

    private void RefApplicationDetails_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        => IsHover = false;

    /// <summary>
    /// A null view model or a null command skips the call without error.
    /// </summary>
    private static void OnIsHoverPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var source = (SourcePreviewControl)d;

        if ((bool)e.NewValue)
        {
            source._viewModel?.OpenPopupCommand?.Execute(null);
            return;
        }
        
        source._viewModel?.ClosePopupCommand?.Execute(null);
    }
}
