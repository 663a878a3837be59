/*
 * Code-behind for the variables editor window; each handler forwards to the
 * BusinessVariablesViewModel in DataContext and does nothing if DataContext is another type. OK
 * saves and then closes, and the Closing handler lets the view model detach its list handlers.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using UiPath.Studio.App.Desktop.Windows;

namespace UiPath.Studio.Plugin.Workflow.ActivitiesOptionsMenu
{
    /// <summary>
    /// Interaction logic for BusinessVariablesView.xaml
    /// </summary>
    public partial class BusinessVariablesView : BaseWindow
    {
        public BusinessVariablesView()
        {
            InitializeComponent();
        }

        private void OkButton_OnClick(object sender, RoutedEventArgs e)
        {
            (DataContext as BusinessVariablesViewModel)?.Save();
            Close();
        }

        private void RemoveVariable_OnClick(object sender, RoutedEventArgs e)
        {
            (DataContext as BusinessVariablesViewModel)?.Remove((sender as Button)?.Tag);
        }

        private void AddVariable_OnClick(object sender, RoutedEventArgs e)
        {
            (DataContext as BusinessVariablesViewModel)?.AddNewVariable();
            // Scrolls after adding because the new row is appended at the end of the list.
            VariablesScrollViewer.ScrollToEnd();
        }

        private void BaseWindow_Closing(object sender, CancelEventArgs e)
        {
            (DataContext as BusinessVariablesViewModel)?.Close();
        }
    }
}
