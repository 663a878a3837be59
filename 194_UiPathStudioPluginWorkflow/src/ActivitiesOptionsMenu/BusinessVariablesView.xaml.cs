/*
 * Window code-behind that forwards button clicks to a BusinessVariablesViewModel in its
 * DataContext; when the DataContext is another type, each handler does nothing to it. OK saves and
 * then closes. Closing, whether from OK or any other path, tells the view model to detach its list
 * handlers.
 */
using System.ComponentModel;
using System.Windows;
using UiPath.Studio.App.Desktop.Windows;

namespace UiPath.Studio.Plugin.Workflow.ActivitiesOptionsMenu
{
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

        /// <summary>
        /// The row's view model is taken from the clicked element's Tag, and Remove ignores tags
        /// that are not rows.
        /// </summary>
        private void RemoveVariable_OnClick(object sender, RoutedEventArgs e)
        {
            (DataContext as BusinessVariablesViewModel)?.Remove((sender as FrameworkElement)?.Tag);
        }

        private void AddVariable_OnClick(object sender, RoutedEventArgs e)
        {
            (DataContext as BusinessVariablesViewModel)?.AddNewVariable();
            // New rows are appended at the end of the list, so scrolling to the end brings the
            // added row into view.
            VariablesScrollViewer.ScrollToEnd();
        }

        private void BaseWindow_Closing(object sender, CancelEventArgs e)
        {
            (DataContext as BusinessVariablesViewModel)?.Close();
        }
    }
}
