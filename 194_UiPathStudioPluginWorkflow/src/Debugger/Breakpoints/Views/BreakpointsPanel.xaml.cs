/*
 * Code-behind for the breakpoints grid. It attaches itself to the current BreakpointsViewModel as
 * its Panel, so the view model can call SelectItems, GetSelectedItems and the focus methods.
 * Checkbox clicks and cell double clicks go to the view model's commands. SaveFocus must run
 * before RestoreFocus, since the latter only acts on the flags the former records.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using ActiproSoftware.Windows.Controls.DataGrid;
using UiPath.Studio.App.Desktop.Controls;
using UiPath.Studio.App.Desktop.Extensions;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.Workflow.Debugger.Breakpoints.ViewModels;

namespace UiPath.Studio.Plugin.Workflow.Debugger.Breakpoints.Views;

public partial class BreakpointsPanel : UserControl, IBreakpointsPanel
{
    public BreakpointsPanel()
    {
        LazyInitializeComponent.Initialize(this, null, null);
        DataContextChanged += OnDataContextChanged;
    }

    /// <summary>
    /// The old model's Panel is cleared before the new model is attached. This way only the model
    /// now in use holds a reference to this panel.
    /// </summary>
    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        if (e.OldValue is BreakpointsViewModel oldModel)
        {
            oldModel.Panel = null;
        }

        if (e.NewValue is BreakpointsViewModel newModel)
        {
            newModel.Panel = this;
            DataContext = newModel;
        }
    }

    /// <summary>
    /// Set by SaveFocus and cleared by RestoreFocus when used, so each saved focus is restored at
    /// most once.
    /// </summary>
    private bool _hasKeyboardFocus;
    private bool _hasKeyboardFocusInList;

    public void RestoreFocus()
    {
        // Restoring happens in two queued steps. The enclosing tool window is focused first. The
        // selected row is focused later, at ApplicationIdle priority, so it comes after the window
        // focus.
        Dispatcher.BeginInvoke(() =>
        {
            if (_hasKeyboardFocus)
            {
                _hasKeyboardFocus = false;
                this.GetParent<ActiproSoftware.Windows.Controls.Docking.ToolWindow>()?.Focus();
            }
            Dispatcher.BeginInvoke(() =>
            {
                if (_hasKeyboardFocusInList)
                {
                    _hasKeyboardFocusInList = false;
                    FocusSelectedRow();
                }
            }, DispatcherPriority.ApplicationIdle);
        });
    }

    private void FocusSelectedRow()
    {
        var selectedIndex = BreakpointsDataGrid?.SelectedIndex;
        // A null or negative index fails the comparison, and nothing happens. The pattern match
        // also skips when the grid gives no row container for that index.
        if (selectedIndex >= 0 && BreakpointsDataGrid.ItemContainerGenerator.ContainerFromIndex(selectedIndex.Value) is DataGridRow row)
        {
            row.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }
    }

    public void SaveFocus()
    {
        _hasKeyboardFocus = IsKeyboardFocusWithin;
        _hasKeyboardFocusInList = BreakpointsDataGrid?.IsKeyboardFocusWithin ?? false;
    }

    private void CheckBox_Checked(object sender, RoutedEventArgs e)
    {
        BreakpointsDataGrid.CancelEdit();

        if (sender is CheckBox { DataContext: BreakpointViewModel viewModel } checkbox)
        {
            // The command runs only when the checkbox differs from the model, so a check that
            // already matches does nothing. An indeterminate (null) checkbox counts as disabled.
            if (checkbox.IsChecked != viewModel.IsEnabled)
            {
                viewModel.IsEnabled = checkbox.IsChecked ?? false;

                ((IBreakpointsViewModel)DataContext).UpdateBreakpointStateCommand.Execute(viewModel);
            }
        }
    }

    private void DataGridCell_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        if (sender is DataGridCell cell)
        {
            if (DataContext is IBreakpointsViewModel viewModel)
            {
                viewModel.EditBreakpointSettingsCommand.Execute(cell.DataContext);
                // Marking the event handled stops it from routing any further once the edit
                // command has run.
                e.Handled = true;
            }
        }
    }

    void IBreakpointsPanel.SelectItems(IEnumerable<BreakpointViewModel> selection)
    {
        if (BreakpointsDataGrid is null)
        {
            return;
        }

        // Replaces the whole selection, not adds to it. Nothing happens if the grid does not exist
        // yet.
        BreakpointsDataGrid.SelectedItems.Clear();

        foreach (var viewModel in selection)
        {
            BreakpointsDataGrid.SelectedItems.Add(viewModel);
        }
    }

    IReadOnlyCollection<BreakpointViewModel> IBreakpointsPanel.GetSelectedItems()
    {
        // Gives an empty list instead of null when the grid is missing.
        return BreakpointsDataGrid?.SelectedItems.OfType<BreakpointViewModel>().ToList() ?? Enumerable.Empty<BreakpointViewModel>().ToList();
    }
}
