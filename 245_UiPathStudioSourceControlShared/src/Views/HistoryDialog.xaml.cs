/*
 * Handles the history dialog: it copies the grid's selected history items to the view model,
 * refreshes the show-changes command when an entry's context menu opens, and turns left double
 * clicks on a file or a history entry into a compare-with-previous show-changes request. Each
 * handler returns quietly when the data context is not a HistoryDialogViewModel. The double-click
 * handlers check CanExecute before awaiting ExecuteAsync.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using UiPath.Studio.App.Desktop.Windows;
using UiPath.Studio.Contracts;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Shared.ViewModels;

namespace UiPath.Studio.SourceControl.Shared.Views
{
    public partial class HistoryDialog : BaseWindow, IThemeIconsClient
    {
        public HistoryDialog() => InitializeComponent();

        private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!(DataContext is HistoryDialogViewModel model))
            {
                return;
            }
            // Items of other types in the selection are filtered out; the result is a new list, or
            // null when the grid's selected items collection is null.
            model.SelectedItems = dataGrid.SelectedItems?.OfType<HistoryItemViewModel>().ToList();
        }

        private static bool IsLeftClick(MouseButtonEventArgs e)
        {
            return e.LeftButton == MouseButtonState.Pressed;
        }

        private void OnEntryContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // The can-execute refresh is queued on the dispatcher rather than run at once, so it
            // runs after the opening event has been handled.
            Dispatcher.BeginInvoke(
                new Action(
                    () =>
                    {
                        if (DataContext is HistoryDialogViewModel model)
                        {
                            model.ShowChangesCommand.RaiseCanExecuteChanged();
                        }
                    }));
        }

        private async void OnFileDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (!IsLeftClick(e))
            {
                return;
            }

            var itemViewModel = (sender as FrameworkElement)?.DataContext as IChange;
            var viewModel = DataContext as HistoryDialogViewModel;
            if (itemViewModel == null || viewModel == null)
            {
                return;
            }

            // A file comparison carries the file's local path and compares it with its previous
            // version.
            var commandArg = new HistoryDialogViewModel.ShowChangesCommandArgs
            {
                Comparison = HistoryDialogViewModel.ComparisonType.CompareWithPrevious,
                Path = itemViewModel.LocalItemPath
            };
            if (viewModel.ShowChangesCommand.CanExecute(commandArg))
            {
                await viewModel.ShowChangesCommand.ExecuteAsync(commandArg);
            }
        }

        private async void OnHistoryItemDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (!IsLeftClick(e))
            {
                return;
            }

            var itemViewModel = (sender as FrameworkElement)?.DataContext as HistoryItemViewModel;
            var viewModel = DataContext as HistoryDialogViewModel;
            if (itemViewModel == null || viewModel == null)
            {
                return;
            }

            // An entry comparison carries no path and only runs when the view model has a file
            // root, in addition to passing CanExecute.
            var commandArg = new HistoryDialogViewModel.ShowChangesCommandArgs
            {
                Comparison = HistoryDialogViewModel.ComparisonType.CompareWithPrevious
            };

            if (viewModel.HasFileRoot && viewModel.ShowChangesCommand.CanExecute(commandArg))
            {
                await viewModel.ShowChangesCommand.ExecuteAsync(commandArg);
            }
        }
    }
}
