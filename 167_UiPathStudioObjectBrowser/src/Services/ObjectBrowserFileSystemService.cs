/*
 * Deletes object-browser tree items after a confirmation dialog. CanDelete gates both the single
 * and multi-delete commands. DeleteAsync confirms, asks source control for delete access, removes
 * the object through the shell service inside an optional busy scope, raises a content-changed
 * notice for the object's source, and refreshes the node. MultiDeleteAsync shows one combined
 * dialog and then runs DeleteAsync for every item concurrently, with each per-item dialog
 * suppressed. Dialog skipping uses two stored "don't ask again" preferences, one for machine
 * sources and one for all others.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Studio.App.Desktop.MVVM;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.ObjectBrowser.Interfaces;
using UiPath.Studio.ObjectBrowser.LocalizationResources;
using UiPath.Studio.ObjectBrowser.NodeModels;
using UiPath.Studio.ObjectBrowser.Platform.Interfaces;
using UiPath.Studio.ObjectBrowser.Settings;
using UiPath.Studio.ObjectBrowser.SourceControl.Services.Interfaces;
using UiPath.Studio.ObjectBrowser.ViewModels;

namespace UiPath.Studio.ObjectBrowser.Services
{
    public class ObjectBrowserFileSystemService : IObjectBrowserFileSystemService
    {
        private readonly IApplicationStateService _stateService;
        private readonly IBusyService _busyService;
        private readonly IPlatformFileSystemProxy _platformFileSystem;
        private readonly IMessageBoxService _messageBoxService;
        private readonly ISettingsService _settingsService;
        private readonly IObjectBrowserShellService _browserService;
        private readonly IExtendedFileSystem _extendedFileSystem;
        private readonly ICommandFactory _commandFactory;
        private readonly IAccessArgsFactory _sourceControlArgsFactory;


        public ObjectBrowserFileSystemService(
            IApplicationStateService stateService, 
            IBusyService busyService, 
            IPlatformFileSystemProxy platformFileSystem,
            IMessageBoxService messageBoxService,
            ISettingsService settingsService,
            IObjectBrowserShellService browserService,
            IExtendedFileSystem extendedFileSystem,
            ICommandFactory commandFactory,
            IAccessArgsFactory sourceControlArgsFactory)
        {
            _stateService = stateService;
            _busyService = busyService;
            _platformFileSystem = platformFileSystem;
            _messageBoxService = messageBoxService;
            _settingsService = settingsService;
            _browserService = browserService;
            _extendedFileSystem = extendedFileSystem;
            _commandFactory = commandFactory;
            _sourceControlArgsFactory = sourceControlArgsFactory;
        }

        /// <summary>
        /// Enumerable.All is true for an empty sequence, so the command can be enabled with nothing
        /// selected; MultiDeleteAsync then stops because its dialog returns false for an empty
        /// list.
        /// </summary>
        public bool CanMultiDelete(IEnumerable<TreeNodeViewModel<INodeModel>> items)
        {
            return items.All(item => CanDelete(item));
        }

        /// <summary>
        /// Checks run in order and the first failing one returns false: read-only model, edit
        /// operations disabled, no object model behind the node, or a Library/LibraryCollection
        /// type.
        /// </summary>
        public bool CanDelete(TreeNodeViewModel<INodeModel> item)
        {
            if (item.Model.IsReadOnly)
                return false;

            if (!_stateService.AllowEditOperations)
                return false;

            // A false first element means the node resolves to no object model, so there is
            // nothing deletable.
            var (shouldReturn, objectNodeModel) = item.GetObjectNodeModel();
            if (!shouldReturn)
                return false;

            if (objectNodeModel.Type == "Library" 
                || objectNodeModel.Type == "LibraryCollection")
            {
                return false;
            }

            return true;
        }
        
        public async Task DeleteAsync(TreeNodeViewModel<INodeModel> item, bool showDeleteDialog = true)
        {
            if (item is null)
                return;

            // The owner's type picks both the dialog text and which stored skip preference
            // ShowDeleteDialog reads and writes.
            var isMachineSource = item.Owner is ObjectMachineSourceViewModel;

            // When showDeleteDialog is false (the multi-delete path) the confirmation has already
            // been given, so no dialog is shown here.
            if(showDeleteDialog && !ShowDeleteDialog(item.DisplayName, isMachineSource))
                return;

            // If the node has no object model, nothing is deleted, but the node is still refreshed
            // at the end.
            var (shouldDelete, objectNodeModel) = item.GetObjectNodeModel();
            if (shouldDelete)
            {
                // A denied unlock aborts the whole delete, including the refresh.
                if (!await UnlockObjectFiles(objectNodeModel))
                    return;

                // A using statement accepts null, so the busy indicator is only started when the
                // platform file system is enabled; disposal ends it after the delete and
                // notification.
                using (var isTracked = _platformFileSystem.IsEnabled ? _busyService.Begin(string.Format(Resources.DeleteObject, item.DisplayName)) : null)
                {
                    // The notification is raised after the delete completes, with the source id,
                    // so listeners reload that source's content.
                    await _browserService.Delete(objectNodeModel.Source, objectNodeModel.GetObjectModel());

                    ((IObjectBrowserService)_browserService).OnContentChanged(new[] { objectNodeModel.Source.Id });
                }
            }

            item.EnsureRefresh();
        }

        public async Task MultiDeleteAsync(IEnumerable<TreeNodeViewModel<INodeModel>> items)
        {
            if (!ShowMultiDeleteDialog(items))
                return;

            // Items are deleted in parallel; WhenAll waits for all of them and faults if any one
            // delete throws.
            await Task.WhenAll(items.Select(item => DeleteAsync(item, false)).ToArray());
        }

        /// <summary>
        /// The command's can-execute re-runs CanDelete, so it reacts to read-only and
        /// edit-permission changes.
        /// </summary>
        public TaskCommand CreateDeleteCommand(TreeNodeViewModel<INodeModel> item) => _commandFactory.CreateTaskCommand(async () => await DeleteAsync(item), () => CanDelete(item));

        public TaskCommand CreateMultiDeleteCommand(IEnumerable<TreeNodeViewModel<INodeModel>> items) => _commandFactory.CreateTaskCommand(async () => await MultiDeleteAsync(items), () => CanMultiDelete(items));

        /// <summary>
        /// Returns true without asking when the platform file system is disabled or when no access
        /// arguments are produced. Otherwise it requests Delete access and succeeds only if the
        /// granted mode is Delete; a null result counts as denied.
        /// </summary>
        private async Task<bool> UnlockObjectFiles(IObjectNodeModel objectNodeModel)
        {
            if (!_platformFileSystem.IsEnabled)
                return true;

            var args = await _sourceControlArgsFactory.CreateBeginAccessArgs(objectNodeModel.Source, objectNodeModel.GetObjectModel(), false);
            if (args is not null)
            {
                args.DesiredAccess = AccessMode.Delete;
                var result = await _extendedFileSystem.BeginAccessAsync(args);

                return result?.AccessMode == AccessMode.Delete;
            }
            else
            {
                return true;
            }
        }

        private bool ShowDeleteDialog(string displayName, bool isMachineSource)
        {
            // The settings object is mutated by the selected setter below and then saved whole.
            var settings = _settingsService.GetSettingObject<ObjectBrowserSettings>();

            var message = Resources.DeleteMessage;
            var doNotShowAgain = settings.DoNotShowDeleteDialog;
            var changeDoNotShowAgainPreference = new Action<bool>(value => settings.DoNotShowDeleteDialog = value);

            if (isMachineSource)
            {
                message = Resources.MachineDeleteMessage;
                doNotShowAgain = settings.DoNotShowDeleteDialogMachine;
                changeDoNotShowAgainPreference = value => settings.DoNotShowDeleteDialogMachine = value;
            }

            // A set preference skips the dialog and counts as confirmed.
            if (doNotShowAgain)
                return true;

            // Starts false so an unticked checkbox never saves the preference.
            bool? dontShowAgain = false;
            var result = _messageBoxService.Question(string.Format(message, displayName))
                .WithCheckbox(Resources.DeleteDialog_DontAskAgain_CheckboxMessage, r => dontShowAgain = r)
                .Show();
            // The preference is stored only when the box is ticked and the user also confirmed;
            // cancelling with the box ticked leaves settings unchanged.
            if (dontShowAgain == true && result == true)
            {
                changeDoNotShowAgainPreference(true);
                _settingsService.SetSettingObject(settings);
            }

            return result == true;
        }

        private bool ShowMultiDeleteDialog(IEnumerable<TreeNodeViewModel<INodeModel>> items)
        {
            // A null or empty list returns false, which makes MultiDeleteAsync a no-op.
            if (items is null || items.Count() == 0)
                return false;

            // Names go into the dialog details one per line, e.g. "A,\nB" for items A and B.
            var itemNames = string.Join(",\n", items.Select(item => item.DisplayName));

            return _messageBoxService.Information(Resources.MultiDeleteMessageBox_Text, Resources.MultiDeleteMessageBox_Title)
                .WithButtonSet(System.Windows.MessageBoxButton.OKCancel)
                .WithDetails(itemNames)
                .Show() == true;
        }
    }
}
