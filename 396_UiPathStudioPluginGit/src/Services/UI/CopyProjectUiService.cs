/*
 * Git variant of the shared copy-project flow. It supplies the Git texts and icon, and it accepts
 * a destination folder only where Git source control is configured. After the base class offers to
 * open the copied project, it starts a commit if a project is then open.
 */
using System.IO.Abstractions;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Git.Interfaces.Core;
using UiPath.Studio.Plugin.Git.Interfaces.UI;
using UiPath.Studio.Plugin.Git.LocalizationResources;
using UiPath.Studio.Shared.Interfaces;
using System.Threading.Tasks;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Shared.Services.UI;

namespace UiPath.Studio.Plugin.Git.Services.UI
{
    public class CopyProjectUiService : BaseCopyProjectUiService
    {
        private readonly IGitSourceControl _sourceControl;
        private readonly ICommitUiService _commitUiService;

        public CopyProjectUiService(IGitSourceControl sourceControl,
                                    ICommitUiService commitUiService,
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
            : base(projectService, copyStrategy, fileSystem, dialogService, messageBoxService, applicationCommands, applicationStateService, busyService, commandFactory, resourceIconsService)
        {
            _sourceControl = sourceControl;
            _commitUiService = commitUiService;
        }

        protected override string BrowseFolderDescription => Resources.CopyProjectInstructions;

        protected override string CopyCurrentProjectButtonDescription => Resources.CopyProjectDescription;

        protected override string CopyCurrentProjectButtonTitle => Resources.CopyProjectTitle;

        protected override string FolderNotValidMessage => Resources.CopyProjectNotARepo;

        /// <summary>
        /// Resource key of the icon shown on the copy command.
        /// </summary>
        protected override string IconKey => "GitCopyRepositoryIcon";

        /// <summary>
        /// The base step runs first. The commit runs only if a project is open afterwards, since
        /// with no current project there is nothing to commit. SurpressFeedbackOnNoChanges is set
        /// because a fresh copy may have nothing to commit.
        /// </summary>
        protected override async Task OfferOpeningFromTheNewLocation(string newProjectDir)
        {
            await base.OfferOpeningFromTheNewLocation(newProjectDir);
            if (_projectService.CurrentProject == null)
            {
                return;
            }

            await _commitUiService.CommitCommandExecuteAsync(new CheckInCommandArgs
            {
                SurpressFeedbackOnNoChanges = true
            });
        }

        /// <summary>
        /// IsConfigured runs on the thread pool through Task.Run, so the caller can await it. A
        /// false result marks the folder as an invalid destination.
        /// </summary>
        protected override Task<bool> IsValidDestinationFolder(string folder)
        {
            return Task.Run(() => _sourceControl.IsConfigured(folder));
        }
    }
}
