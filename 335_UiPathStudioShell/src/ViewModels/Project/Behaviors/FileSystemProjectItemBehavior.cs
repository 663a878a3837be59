/*
 * Supplies the open, rename and delete commands for project items backed by a file or folder, each
 * in a single-item and a multi-selection form. The constructor builds every command once from a
 * shared service bundle and tags it for analytics. Subclasses decide whether opening is allowed
 * and how it runs, and supply the delete prompt and the rename validation rules. Single rename
 * shows a dialog for that item. Multi-rename asks once for a name and applies it to each selected
 * item, retrying under a unique path when a rename raises an IO error. Multi operations raise
 * starting and completed events around the work, show a busy indicator, and then refresh through
 * the first item. Errors from the rename and delete behaviors are caught and shown in error
 * message boxes, except IO errors during rename, which multi-rename retries and single rename
 * ignores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using UiPath.Studio.App.Desktop.Analytics;
using UiPath.Studio.App.Desktop.LocalizationResources;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop.ProjectItems.Interfaces;
using UiPath.Studio.App.Desktop.Utilities;
using UiPath.Studio.App.Validation;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Shared.Interfaces;
using UiPath.Studio.Shell.Services.Interfaces;

namespace UiPath.Studio.Shell.ViewModels.Project.Behaviors
{
    internal abstract class FileSystemProjectItemBehavior : IFileSystemProjectItemBehavior, IFileSystemMultiItemBehaviorEvents
    {
        protected readonly IShellDialogService _shellDialogService;
        protected readonly IDispatcherService _dispatcherService;
        protected readonly ICommandFactory _commandFactory;
        protected readonly IAppLauncherService _appLauncherService;
        protected readonly IMessageBoxService _messageBoxService;
        private readonly IBusyService _busyService;
        protected readonly IFileSystemProjectItemRenameBehavior _renameBehavior;
        protected readonly IFileSystemProjectItemDeleteBehavior _deleteBehavior;        
        protected readonly IExtendedFileSystem _extendedFileSystem;

        /// <summary>
        /// The commands are created here and never replaced, so their CanExecute checks are bound
        /// now. DeleteCommand binds the delete behavior's check directly, so it does not go through
        /// an overridable method the way rename does.
        /// </summary>
        protected FileSystemProjectItemBehavior(FileSystemProjectItemBehaviorServices services)
        {
            _shellDialogService = services.ShellDialogService;
            _commandFactory = services.CommandFactory;
            _dispatcherService = services.DispatcherService;
            _appLauncherService = services.AppLauncherService;
            _messageBoxService = services.MessageBoxService;
            _busyService = services.BusyService;
            _renameBehavior = services.RenameBehavior;
            _deleteBehavior = services.DeleteBehavior;
            _extendedFileSystem = services.ExtendedFileSystem;

            OpenCommand = _commandFactory.CreateTaskCommand<IFileSystemProjectItemViewModel>(ExecuteOpenAsync, CanExecuteOpen).WithAnalytics("OpenProjectItem");
            RenameCommand = _commandFactory.CreateTaskCommand<IFileSystemProjectItemViewModel>(ExecuteRenameAsync, CanRename).WithAnalytics("RenameProjectItem");
            MultiRenameCommand = _commandFactory.CreateTaskCommand<IEnumerable<IFileSystemProjectItemViewModel>>(ExecuteMultiRenameAsync, CanMultiRename).WithAnalytics("MultiRenameProjectItem");
            DeleteCommand = _commandFactory.CreateTaskCommand<IFileSystemProjectItemViewModel>(ExecuteSingleDeleteAsync, _deleteBehavior.CanDelete).WithAnalytics("DeleteProjectItem");
            MultiDeleteCommand = _commandFactory.CreateTaskCommand<IEnumerable<IFileSystemProjectItemViewModel>>(ExecuteMultiDeleteAsync, CanMultiDelete).WithAnalytics("MultiDeleteProjectItems");
        }

        protected abstract int MaxPathLength { get; }

        /// <summary>
        /// Tells if this item can be opened
        /// </summary>
        protected abstract bool CanOpen { get; }

        /// <summary>
        /// Indicates if the file extension should be removed during rename
        /// </summary>
        protected abstract bool RemoveExtensionAtRename { get; }

        /// <summary>
        /// Message shown when the user is asked if he really wants to delete this project item
        /// </summary>
        protected abstract string DeleteMessage { get; }

        /// <summary>
        /// Validation rules that will be applied at rename
        /// </summary>
        protected abstract IEnumerable<IValidationRule> RenameValidationRules { get; }

        public ICommand OpenCommand { get; }

        public ICommand RenameCommand { get; }

        public ICommand MultiRenameCommand { get; }

        public ICommand DeleteCommand { get; }

        public ICommand MultiDeleteCommand { get; }

        public event EventHandler OnMultiRenameStarting;

        public event EventHandler OnMultiRenameCompleted;

        public event EventHandler OnMultiDeleteStarting;

        public event EventHandler OnMultiDeleteCompleted;

        /// <summary>
        /// A null item or an item with a null or empty path disables the command; every single-item
        /// action below checks this or an equivalent guard first.
        /// </summary>
        protected bool CanExecute(IFileSystemProjectItemViewModel item) => !string.IsNullOrEmpty(item?.Path);

        private bool CanExecuteOpen(IFileSystemProjectItemViewModel item) => CanOpen && CanExecute(item);

        /// <summary>
        /// All on an empty selection returns true, so the command stays enabled;
        /// ExecuteMultiDeleteAsync then returns at its empty-list check.
        /// </summary>
        protected bool CanMultiDelete(IEnumerable<IFileSystemProjectItemViewModel> items) => items.All(item => _deleteBehavior.CanDelete(item));

        protected virtual bool CanRename(IFileSystemProjectItemViewModel item) => _renameBehavior.CanRename(item);

        /// <summary>
        /// As with delete, an empty selection passes this check, and ExecuteMultiRenameAsync
        /// handles it by returning early.
        /// </summary>
        protected virtual bool CanMultiRename(IEnumerable<IFileSystemProjectItemViewModel> items) => items.All(item => CanRename(item));

        protected abstract Task ExecuteOpenAsync(IFileSystemProjectItemViewModel item);

        private async Task ExecuteRenameAsync(IFileSystemProjectItemViewModel item) => await RenameAsync(item);

        private async Task ExecuteMultiRenameAsync(IEnumerable<IFileSystemProjectItemViewModel> items)
        {
            // Materialized once so the selection is enumerated a single time and stays fixed while
            // items are renamed on disk.
            var itemList = items.ToList();
            if (itemList.Count == 0)
                return;

            // Only the first item seeds the dialog: its path gives the starting name and its model
            // may supply the info text.
            var firstItem = itemList.First();
            var renameVM = new RenameDialogViewModel(firstItem.Path, RemoveExtensionAtRename)
            {
                InfoText = (firstItem.Model as IRenameInfoText)?.GetRenameInfoText()
            };
            // The rename rules are validated against the FinalName property of the dialog model.
            renameVM.AddRules(RenameValidationRules, new List<string>
            {
                nameof(RenameDialogViewModel.FinalName)
            }, false);

            // A cancelled or null dialog result stops here, before any event is raised or any file
            // is touched.
            if (!_shellDialogService.ShowRenameDialog(renameVM).GetValueOrDefault())
                return;

            try
            {
                // Raised inside the try so the completed event in finally fires even if the loop
                // throws.
                OnMultiRenameStarting?.SafeInvoke(this);

                using (CreateBusyScope(strings.RenameBusyMessage))
                {
                    foreach (var item in itemList)
                    {
                        // A separate dialog model is built per item from that item's own path,
                        // with the shared final name, so FinalPath gives each item its own target
                        // path. Nothing is shown to the user here.
                        var itemRenameVm = new RenameDialogViewModel(item.Path, true) { FinalName = renameVM.FinalName };
                        // Items are renamed one after another, each awaited. A supplied path skips
                        // the dialog in RenameAsync, and allowDuplicate lets an IO failure retry
                        // under a unique path.
                        await RenameAsync(item, itemRenameVm.FinalPath, allowDuplicate: true);
                    }
                }
            }
            finally
            {
                OnMultiRenameCompleted?.SafeInvoke(this);
            }

            RefreshAfterMultiItemOperation(itemList);
        }

        /// <summary>
        /// After the busy indicator begins, an empty action is dispatched at Background priority,
        /// which is below WPF's rendering priority. This lets pending higher-priority work be
        /// processed before the long loop starts. The caller disposes the returned scope to end the
        /// busy state.
        /// </summary>
        private IDisposable CreateBusyScope(string message)
        {
            var scope = _busyService.Begin(message);
            _dispatcherService.Invoke(() => { }, DispatcherPriority.Background);
            return scope;
        }

        /// <summary>
        /// Works in two modes. With no newPath, the item's rename dialog is shown and its FinalPath
        /// is used. With a newPath, the rename runs with no prompt.
        /// </summary>
        private async Task RenameAsync(IFileSystemProjectItemViewModel item, string newPath = null, bool allowDuplicate = false)
        {
            if (!CanExecute(item))
                return;

            // Stays true when a path is supplied, so the dialog-free path goes straight to the
            // rename.
            var showDialog = true;
            RenameDialogViewModel renameVm = null;
            if (string.IsNullOrEmpty(newPath))
            {
                renameVm = new RenameDialogViewModel(item.Path, RemoveExtensionAtRename) { InfoText = (item.Model as IRenameInfoText)?.GetRenameInfoText() };
                renameVm.AddRules(RenameValidationRules, new List<string> { nameof(RenameDialogViewModel.FinalName) }, false);
                showDialog = _shellDialogService.ShowRenameDialog(renameVm).GetValueOrDefault();
                newPath = renameVm?.FinalPath;
            }

            if (!showDialog)
                return;

            try
            {
                // The IOException handler is listed before the general one, so IO errors never
                // reach the message box. They are only retried when allowDuplicate is set, and
                // dropped otherwise.
                await _renameBehavior.RenameAsync(item, newPath);
            }
            catch (System.IO.IOException)
            {
                if (allowDuplicate)
                {
                    await TryDuplicateFile(item, newPath);
                }
            }
            catch (Exception ex)
            {
                _messageBoxService.ShowError(ex.Message, Shell.LocalizationResources.strings.ErrorMessageBox_Title, ex);
            }
        }

        /// <summary>
        /// Asks the file system for a unique path derived from the requested one and renames to it.
        /// This is a single retry, and its failure is shown to the user.
        /// </summary>
        private async Task TryDuplicateFile(IFileSystemProjectItemViewModel item, string path)
        {
            try
            {
                var uniquePath = _extendedFileSystem.GetUniquePath(path);
                await _renameBehavior.RenameAsync(item, uniquePath);
            }
            catch (Exception ex)
            {
                _messageBoxService.ShowError(ex.Message, Shell.LocalizationResources.strings.ErrorMessageBox_Title, ex);
            }
        }

        private async Task ExecuteSingleDeleteAsync(IFileSystemProjectItemViewModel item)
        {
            // The guard is repeated at execution time, since the command can be executed without a
            // prior CanExecute check.
            if (!_deleteBehavior.CanDelete(item))
            {
                return;
            }

            // DeleteMessage is used as a format string, with the item's path filling placeholder
            // {0}.
            var shouldDelete = _messageBoxService.ShowQuestion(string.Format(DeleteMessage, item.Path));

            // Comparing with true treats any answer other than an explicit yes as a refusal.
            if (shouldDelete == true)
            {
                await DeleteAsync(item);
                // The refresh runs after a confirmed delete even if DeleteAsync reported an error,
                // because that method catches and shows errors itself.
                item.EnsureRefresh();
            }
        }

        private async Task ExecuteMultiDeleteAsync(IEnumerable<IFileSystemProjectItemViewModel> items)
        {
            var itemList = items.ToList();

            if (itemList.Count == 0)
            {
                return;
            }

            // Lists every selected path for the details pane, separated by a comma and a newline,
            // for example "a.xaml,\nb.xaml".
            var details = string.Join(",\n", itemList.Select(item => item.Path));
            var shouldDelete = _messageBoxService.Information(
                    Shell.LocalizationResources.strings.FilesDeletingMessageBox_Text,
                    Shell.LocalizationResources.strings.FilesDeletingMessageBox_Title)
                .WithButtonSet(MessageBoxButton.OKCancel)
                .WithDetails(details)
                .Show();

            // A closed box gives null, which GetValueOrDefault turns into false, so nothing is
            // deleted.
            if (!shouldDelete.GetValueOrDefault())
            {
                return;
            }

            try
            {
                OnMultiDeleteStarting?.SafeInvoke(this);

                using (CreateBusyScope(strings.DeleteBusyMessage))
                {
                    foreach (var item in itemList)
                    {
                        // Items that fail the check are skipped with no message, and the rest of
                        // the selection is still processed.
                        if (_deleteBehavior.CanDelete(item))
                        {
                            await DeleteAsync(item);
                        }
                    }
                }
            }
            finally
            {
                OnMultiDeleteCompleted?.SafeInvoke(this);
            }

            RefreshAfterMultiItemOperation(itemList);
        }

        private static void RefreshAfterMultiItemOperation(IReadOnlyCollection<IFileSystemProjectItemViewModel> items)
        {
            // Only the first item is asked to refresh. An empty collection does nothing.
            items.FirstOrDefault()?.EnsureRefresh();
        }

        private async Task DeleteAsync(IFileSystemProjectItemViewModel item)
        {
            // Errors are caught per item, so in a multi-delete one failed item does not stop the
            // loop over the remaining items.
            try
            {
                await _deleteBehavior.DeleteAsync(item);
            }
            catch (Exception ex)
            {
                _messageBoxService.ShowError(ex.Message, Shell.LocalizationResources.strings.ErrorMessageBox_Title, ex);
            }
        }
    }
}
