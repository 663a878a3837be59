/*
 * Copies the open project's folder into a folder the user picks, then offers to open the copy. The
 * command is created in the constructor and shown on a dashboard button available both globally
 * and within a project. Execution captures the project's path and name, asks to close the project,
 * and confirms that it actually closed. It then repeats a folder dialog until the derived
 * IsValidDestinationFolder accepts the choice and asks before overwriting an existing folder of
 * the same name. The copy runs through the copy strategy on a background task while a busy message
 * is shown.
 */
using System.IO.Abstractions;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Shared.Interfaces.UI;
using UiPath.Studio.SourceControl.Shared.LocalizationResources;
using UiPath.Studio.Shared.Interfaces;

namespace UiPath.Studio.SourceControl.Shared.Services.UI
{
    public abstract class BaseCopyProjectUiService : ICopyProjectUiService
    {
        protected readonly IProjectService _projectService;
        private readonly IApplicationCommands _applicationCommands;
        private readonly IApplicationStateService _applicationStateService;
        private readonly IBusyService _busyService;
        private readonly ICopyProjectFolderStrategy _copyStrategy;
        private readonly IDialogService _dialogService;
        private readonly IFileSystem _fileSystem;
        private readonly IMessageBoxService _messageBoxService;
        private readonly IResourceIconsService _resourceIconsService;

        /// <summary>
        /// Derived classes supply the provider-specific texts and icon key used by the button and
        /// the dialogs.
        /// </summary>
        protected abstract string BrowseFolderDescription { get; }
        protected abstract string CopyCurrentProjectButtonDescription { get; }
        protected abstract string CopyCurrentProjectButtonTitle { get; }
        protected abstract string FolderNotValidMessage { get; }
        protected abstract string IconKey { get; }

        public BaseCopyProjectUiService(
            IProjectService projectService,
            ICopyProjectFolderStrategy copyStrategy,
            IFileSystem fileSystem,
            IDialogService dialogService,
            IMessageBoxService messageBoxService,
            IApplicationCommands applicationCommands,
            IApplicationStateService applicationStateService,
            IBusyService busyService,
            ICommandFactory commandFactory,
            IResourceIconsService resourceIconsService)
        {
            _projectService = projectService;
            _copyStrategy = copyStrategy;
            _fileSystem = fileSystem;
            _dialogService = dialogService;
            _messageBoxService = messageBoxService;
            _applicationCommands = applicationCommands;
            _applicationStateService = applicationStateService;
            _busyService = busyService;
            _resourceIconsService = resourceIconsService;
            // Created eagerly here, so CopyProjectCommand is non-null as soon as the service
            // exists.
            CopyProjectCommand = commandFactory.CreateTaskCommand(CopyProjectExecute, CopyProjectCanExecute);
        }

        public TaskCommand CopyProjectCommand { get; }

        public SourceControlDashboardButton GetCopyToSourceControlButtonDescription()
        {
            return new SourceControlDashboardButton
            {
                Scope = DashboardActionScope.GlobalAndProjectContext,
                ControlDescription = new DashboardButtonDescription
                {
                    Command = CopyProjectCommand,
                    IsEnabled = true,
                    Description = CopyCurrentProjectButtonDescription,
                    Title = CopyCurrentProjectButtonTitle,
                    Label = Resources.Copy,
                    IconBrush = _resourceIconsService.GetBrushFromKey(IconKey),
                }
            };
        }

        /// <summary>
        /// Requires edit operations to be allowed and an open project whose directory has a parent.
        /// Example: "C:\Work\Demo" has the parent "C:\Work", so the command is enabled. A root such
        /// as "C:\" gives a null parent, so the command is disabled. Exceptions are traced and
        /// disable the command.
        /// </summary>
        protected virtual bool CopyProjectCanExecute()
        {
            try
            {
                if (!_applicationStateService.AllowEditOperations)
                {
                    return false;
                }

                return _projectService?.CurrentProject?.Directory != null
                    && !string.IsNullOrEmpty(_fileSystem.Path.GetDirectoryName(_projectService.CurrentProject.Directory));
            }
            catch (System.Exception ex)
            {
                ex.Trace();
            }

            return false;
        }

        /// <summary>
        /// Does nothing unless the user answers yes. It then opens the project file found in the
        /// new folder, or falls back to browsing the folder when none is found.
        /// </summary>
        protected virtual async Task OfferOpeningFromTheNewLocation(string newProjectDir)
        {
            if (_messageBoxService.ShowQuestion(Resources.OpenProjectAfterCopyQuestion,
                CopyCurrentProjectButtonTitle) != true)
            {
                return;
            }

            var projectFile = _projectService.LookupProjectFile(newProjectDir);
            if (!string.IsNullOrEmpty(projectFile))
            {
                await _applicationCommands.OpenCommand.ExecuteAsync(new ApplicationOpenFileArgs(projectFile));
                return;
            }

            await _applicationCommands.OpenCommand.ExecuteAsync(new ApplicationBrowseFolderArgs(newProjectDir));
        }

        /// <summary>
        /// The directory and names are read before closing, because CurrentProject is cleared once
        /// the project closes.
        /// </summary>
        private async Task CopyProjectExecute()
        {
            var projectDir = _projectService.CurrentProject.Directory;
            var projectDirName = _fileSystem.Path.GetFileName(projectDir);
            var projectName = _projectService.CurrentProject.DisplayName;

            if (!UserAllowsClosingTheProject())
            {
                return;
            }

            await _applicationCommands.CloseProjectCommand.ExecuteAsync();

            // If the close command terminated early (i.e. SaveAllPrompt was cancelled),
            // the current project wouldn't be closed so we're done.
            if (_projectService.CurrentProject != null)
            {
                return;
            }

            // The first dialog starts in the project's own folder, and each retry starts at the
            // folder chosen last. Cancelling the dialog ends the operation. A folder rejected by
            // IsValidDestinationFolder shows FolderNotValidMessage and loops again.
            var browseInitialDir = projectDir;
            string repoDir;

            while (true)
            {
                if (_dialogService.ShowSelectFolderDialog(BrowseFolderDescription, browseInitialDir, out repoDir) != true)
                {
                    return;
                }

                browseInitialDir = repoDir;

                if (await IsValidDestinationFolder(repoDir))
                {
                    break;
                }

                _messageBoxService.ShowInformation(FolderNotValidMessage, CopyCurrentProjectButtonTitle);
            }

            // The copy keeps the original folder name. Example: with project folder "C:\Work\Demo"
            // and chosen folder "D:\Repo", the target is "D:\Repo\Demo".
            var newProjectDir = _fileSystem.Path.Combine(repoDir, projectDirName);

            // An existing target folder needs a second confirmation with an "Overwrite" button,
            // and any other answer stops before copying.
            if (_fileSystem.Directory.Exists(newProjectDir))
            {
                if (_messageBoxService.Information(string.Format(Resources.FolderAlreadyExists, newProjectDir),
                        CopyCurrentProjectButtonTitle)
                    .WithButtonSet(System.Windows.MessageBoxButton.OKCancel,
                        new MessageBoxButtonCaptions { Ok = Resources.Overwrite })
                    .Show() != true)
                {
                    return;
                }
            }

            using (_busyService.Begin(string.Format(UiPath.Studio.App.Desktop.LocalizationResources.strings.CopyProjectBusyMessage, projectName, repoDir)))
            {
                // Task.Run keeps the copy off the calling thread. The using block clears the busy
                // message even if the copy throws, and in that case the offer to open the copy
                // never appears.
                await Task.Run(() => _copyStrategy.Copy(projectDir, newProjectDir, true));
            }

            await OfferOpeningFromTheNewLocation(newProjectDir);
        }

        /// <summary>
        /// Returns true only for an explicit confirmation. A cancelled or dismissed dialog, which
        /// yields false or null, counts as refusal.
        /// </summary>
        private bool UserAllowsClosingTheProject()
        {
            return _messageBoxService.GetBuilder(Resources.CloseCurrentProjectWarning,
                CopyCurrentProjectButtonTitle)
                .WithImage(System.Windows.MessageBoxImage.Exclamation)
                .WithButtonSet(System.Windows.MessageBoxButton.OKCancel,
                    new MessageBoxButtonCaptions { Ok = Resources.Continue })
                .Show() == true;
        }

        /// <summary>
        /// Awaited once per folder choice. Returning false keeps the user in the folder selection
        /// loop.
        /// </summary>
        protected abstract Task<bool> IsValidDestinationFolder(string folder);
    }
}
