/*
 * Dialog window that closes itself when its filter view model asks, passing that request's save
 * flag on as the dialog result.
 */
using System.Windows;
using UiPath.Studio.App.Desktop.Windows;

namespace UiPath.Studio.Plugin.Workflow.Net6Windows.Widgets.FilterWidget
{
    /// <summary>
    /// Interaction logic for FilterWidgetWindow.xaml
    /// </summary>
    public partial class FilterWidgetWindow : BaseWindow
    {
        public FilterWidgetWindow()
        {
            InitializeComponent();
            Loaded += FilterWidgetWindow_Loaded;
        }

        private void FilterWidgetWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Waits for Loaded so that DataContext is set; any other data context type gets no
            // close handler.
            if (DataContext is not BaseFilterViewModel vm)
                return;

            vm.RequestClose += FilterViewModel_RequestClose;
        }

        void FilterViewModel_RequestClose(object? sender, bool shouldSave)
        {
            DialogResult = shouldSave;
            Close();
        }
    }
}
