/*
 * Supplies the file-specific actions of a project explorer item: opening, showing the file in
 * Windows Explorer, renaming and deleting. Opening first asks the document service whether any
 * registered open option handles the path. If one does, the file opens inside the application;
 * otherwise the bare path is passed to explorer.exe. The open fallback and the open-location
 * command both go through OpenFileInExplorer. That method rechecks that the file exists on disk
 * and, when it does not, shows an info bar and calls EnsureRefresh on the item. Rename behaviour
 * comes from the overridden base properties.
 */
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.App.Desktop.Analytics;
using UiPath.Studio.App.Desktop.ProjectItems;
using UiPath.Studio.App.Desktop.ProjectItems.Interfaces;
using UiPath.Studio.App.Validation;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using System.Collections.Generic;
using System.Linq;
using System;
using UiPath.Studio.Shell.LocalizationResources;

namespace UiPath.Studio.Shell.ViewModels.Project.Behaviors
{
    internal class FileProjectItemBehavior : FileSystemProjectItemBehavior, IFileProjectItemBehavior
    {
        protected readonly IDocumentService _documentService;
        protected readonly Func<IProjectUIService> _projectUiServiceFunc;
        private readonly NewFileValidationRules _newFileValidation;

        protected override int MaxPathLength => 259;

        protected override bool CanOpen => true;

        /// <summary>
        /// Files are renamed with their extension split off; RenameDialogViewModel's
        /// removeExtension flag shows the effect, since the stored extension is appended back in
        /// FinalPath.
        /// </summary>
        protected override bool RemoveExtensionAtRename => true;

        protected override string DeleteMessage => strings.FileDeletingMessageBox_Text;

        /// <summary>
        /// The rule is given the same four keys that RenameDialogViewModel.GetPropertiesValues
        /// supplies, so it can read the new name, folder, extension and original name. A new list
        /// is built on each read.
        /// </summary>
        protected override IEnumerable<IValidationRule> RenameValidationRules => new List<IValidationRule> { _newFileValidation.WithArguments("FinalName", "Location", "Extension", "InitialName") };

        public FileProjectItemBehavior(
            NewFileValidationRules newFileValidation,
            IDocumentService documentService,
            Func<IProjectUIService> projectUiServiceFunc,
            FileSystemProjectItemBehaviorServices services)
            : base(services)
        {
            _newFileValidation = newFileValidation;
            _documentService = documentService;
            _projectUiServiceFunc = projectUiServiceFunc;

            // The open-location command shares the CanExecute guard used by ExecuteOpenAsync and
            // is tagged for analytics under a fixed event name.
            OpenFileLocationCommand = _commandFactory.CreateCommand<IFileSystemProjectItemViewModel>(
                ExecuteOpenFileLocation,
                CanExecute)
                .WithAnalytics("OpenFileLocationProjectItem");
        }

        public ICommand OpenFileLocationCommand { get; }

        protected override async Task ExecuteOpenAsync(IFileSystemProjectItemViewModel item)
        {
            if (!CanExecute(item))
            {
                return;
            }

            var path = item.Path;
            // Any single registered open option that accepts the path is enough to open it in the
            // application; with none, the file goes to Explorer instead.
            if (_documentService.GetOpenOptions().Any(po => po.CanHandlePath(item.Path)))
            {
                await _documentService.OpenAsync(new OpenInformation { Path = path });
            }
            else
            {
                OpenFileInExplorer(item, path);
            }
        }

        private void ExecuteOpenFileLocation(IFileSystemProjectItemViewModel item)
        {
            if (!CanExecute(item))
            {
                return;
            }
            // Explorer's /select switch opens the containing folder with the file highlighted
            // instead of opening the file itself.
            OpenFileInExplorer(item, "/select, " + item.Path);
        }

        private void OpenFileInExplorer(IFileSystemProjectItemViewModel item, string arguments)
        {
            // Existence is checked at the moment of the call, so a tree entry whose file has
            // disappeared from disk leads to a message rather than a launch.
            if (_extendedFileSystem.File.Exists(item.Path))
            {
                _appLauncherService.LaunchProcess("explorer.exe", true, arguments);
            }
            else
            {
                ShowFileDoesNotExistMessage(item);
                // The refresh runs after the message, so the item can resync with the disk state
                // after the failed open.
                item.EnsureRefresh();
            }
        }

        private void ShowFileDoesNotExistMessage(IFileSystemProjectItemViewModel item)
        {
            _projectUiServiceFunc().ShowInfoBar(new InfoBarMessage(
                                               string.Format(UiPath.Studio.Shell.LocalizationResources.ExceptionMessages.ProjectItems_FileDoesNotExist, item.Path)));
        }
    }

}
