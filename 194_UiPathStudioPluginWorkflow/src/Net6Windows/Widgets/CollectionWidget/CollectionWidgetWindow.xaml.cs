/*
 * Code-behind for the collection dialog window. When an ICollectionViewModel becomes its
 * DataContext, the window subscribes to RequestClose so that a save closes it. It also adds a
 * first row if the list is empty. The Add button appends a row, and Cancel closes the window
 * without saving.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using UiPath.Studio.App.Desktop.Windows;
using UiPath.Studio.Plugin.Workflow.Net6Windows.Widgets.DialogWidgetViewModels;

namespace UiPath.Studio.Plugin.Workflow.Net6Windows.Widgets.CollectionWidget
{
    public partial class CollectionWidgetWindow : BaseWindow
    {
        public CollectionWidgetWindow()
        {
            InitializeComponent();
            this.DataContextChanged += CollectionWidgetWindow_DataContextChanged;
        }

        private void CollectionWidgetWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.DataContext is not ICollectionViewModel collectionViewModel)
                return;

            collectionViewModel.RequestClose += CollectionViewModel_RequestClose;
            // Checked at the moment the DataContext is set, so an empty list gets one blank row
            // and the dialog never opens with no rows.
            if (collectionViewModel.IsEmpty())
                collectionViewModel.Add();
        }

        private void CollectionViewModel_RequestClose(object sender, EventArgs e)
        {
            this.Close();
        }

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is not ICollectionViewModel viewModel)
                return;

            viewModel.Add();
        }

        /// <summary>
        /// Closing without Save discards every change, because only Save writes Items back to the
        /// property.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
