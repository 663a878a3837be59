/*
 * Hosts a filter dialog that closes itself when its view model asks. Once the window has loaded, a
 * BaseFilterViewModel DataContext has its RequestClose handled, and the event's bool becomes the
 * DialogResult.
 */
using System.Windows;
using UiPath.Studio.App.Desktop.Windows;

namespace UiPath.Studio.Plugin.Workflow.Net6Windows.Widgets.FilterWidget;

/// <summary>
/// Interaction logic for DynamicFilterWidgetWindow.xaml
/// </summary>
public partial class DynamicFilterWidgetWindow : BaseWindow
{
    public DynamicFilterWidgetWindow()
    {
        InitializeComponent();
        this.Loaded += DynamicFilterWidgetWindow_Loaded;
    }

    private void DynamicFilterWidgetWindow_Loaded(object sender, RoutedEventArgs e)
    {
        // A DataContext of another type, or one assigned after Loaded, is never subscribed.
        if (this.DataContext is not BaseFilterViewModel fc) return;
        fc.RequestClose += FilterViewModel_RequestClose;
    }

    private void FilterViewModel_RequestClose(object? sender, bool e)
    {
        this.DialogResult = e;
        Close();
    }
}
