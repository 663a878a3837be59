/*
 * Code-behind for a grid dialog that shows data variation rows and copies the user's row selection
 * into a ViewDataVariationViewModel. Columns are fixed at their loaded width and then stretched.
 * Grid selection is pushed to the view model while no dialog result exists, and Ctrl+A toggles
 * between selecting and clearing every row.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UiPath.Studio.App.Desktop.Windows;
using UiPath.Studio.Plugin.Workflow.QA.ViewModels;

namespace UiPath.Studio.Plugin.Workflow.QA.Dialogs
{
    internal partial class ViewDataVariationWindow : BaseWindow
    {
        public ViewDataVariationWindow()
        {
            this.InitializeComponent();
            this.dataGrid.Loaded += this.DataGrid_Loaded;
        }

        private void DataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            foreach (var column in this.dataGrid.Columns)
            {
                // The auto-sized width is kept as a minimum before the switch to star sizing, so
                // columns share spare space without shrinking below their content width.
                column.MinWidth = column.ActualWidth;
                column.Width = new DataGridLength(1, DataGridLengthUnitType.Star);
            }
        }

#pragma warning disable UX1501
        private void ThemedDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
#pragma warning restore UX1501
        {
            // Selection is forwarded only while DialogResult is still null, so selection changes
            // after the dialog has a result leave the chosen rows in the view model as they were.
            if (this.DialogResult == null && this.DataContext is ViewDataVariationViewModel dataVariationViewModel)
            {
                dataVariationViewModel.SelectedItems = this.dataGrid.SelectedItems.OfType<DataRowView>().ToList();
            }
        }

        private void DataGridSelectAll_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (sender is DataGrid grid)
            {
                // Workaround: by default, the Ctrl+A key executes SelectAll resulting in a visual change only, without updating SelectedItems in the viewModel.
                if (grid.SelectedItems.Count < grid.Items.Count)
                {
                    // Example: with 3 of 5 rows selected, all 5 get selected; with all 5 already
                    // selected, Ctrl+A clears the selection instead.
                    grid.SelectAll();
                }
                else
                {
                    grid.UnselectAll();
                }

                e.Handled = true;
            }
        }
    }
}
