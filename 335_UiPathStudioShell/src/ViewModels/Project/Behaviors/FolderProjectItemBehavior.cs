/*
 * Behavior for folder project items built on FileSystemProjectItemBehavior. Its overrides set a
 * maximum path length of 246, allow opening, keep the whole name on rename and use a
 * folder-specific delete message. Rename is checked by NewFolderValidationRules bound to the
 * argument names FinalName, Location and InitialName. Opening a folder launches its path through
 * the app launcher as a folder, not as a file.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Studio.App.Validation;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Shell.LocalizationResources;
using UiPath.Studio.Shell.ViewModels.Project.Behaviors;
using UiPath.Studio.App.Desktop.ProjectItems.Interfaces;

namespace UiPath.Studio.Shell.ViewModels.Project.Behaviors
{
    internal class FolderProjectItemBehavior : FileSystemProjectItemBehavior, IFolderProjectItemBehavior
    {
        private readonly NewFolderValidationRules _newFolderValidation;

        public FolderProjectItemBehavior(NewFolderValidationRules newFolderValidation, FileSystemProjectItemBehaviorServices services)
            : base(services)
        {
            _newFolderValidation = newFolderValidation;
        }

        protected override int MaxPathLength => 246;
        protected override bool CanOpen => true;
        protected override bool RemoveExtensionAtRename => false;
        protected override string DeleteMessage => strings.FolderDeletingMessageBox_Text;
        protected override IEnumerable<IValidationRule> RenameValidationRules
            => new List<IValidationRule> { _newFolderValidation.WithArguments("FinalName", "Location", "InitialName") };


        protected override Task ExecuteOpenAsync(IFileSystemProjectItemViewModel item)
        {
            // CanExecute rejects a null item or an empty path, and then nothing is launched.
            if (!CanExecute(item))
            {
                return Task.CompletedTask;
            }

            // The launch is synchronous; the returned task is always already complete.
            _appLauncherService.LaunchProcess(item.Path, openAsFolder: true);
            return Task.CompletedTask;
        }
    }
}
