/*
 * Defines an attached AutoScroll flag for XAML. When the flag becomes true on a ScrollViewer, the
 * viewer jumps to the bottom of its content.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace UiPath.Studio.Plugin.Workflow.Testing.DataVariation.EntitiesFilters;

[ExcludeFromCodeCoverage]
public class ScrollViewerExtensions
{
    protected ScrollViewerExtensions()
    {
    }

    public static readonly DependencyProperty AutoScrollProperty =
        DependencyProperty.RegisterAttached("AutoScroll", typeof(bool), typeof(ScrollViewerExtensions), new PropertyMetadata(false, AutoScrollPropertyChanged));

    public static bool GetAutoScroll(DependencyObject obj)
        => (bool)obj.GetValue(AutoScrollProperty);

    public static void SetAutoScroll(DependencyObject obj, bool value)
    {
        obj.SetValue(AutoScrollProperty, value);
    }

    /// <summary>
    /// Runs only when the value changes, so scrolling happens once per switch from false to true,
    /// not on every content change. On elements other than a ScrollViewer the flag does nothing.
    /// </summary>
    private static void AutoScrollPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is ScrollViewer scroll && (bool)e.NewValue)
        {
            scroll.ScrollToBottom();
        }
    }
}
