/*
 * Provides the Git version of the "add current project" action, which creates a local repository
 * in a folder at or above the project directory. After adding, it offers the commit dialog.
 * Choosing the folder happens in a loop of folder dialogs, and that loop only ends when the user
 * cancels or a repository is created. The base class supplies the surrounding flow and calls the
 * overridden members below. This class fills in the button texts, the icon key, the folder choice
 * and repository creation, and the check-in step.
 */
using UiPath.Project;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Git.Interfaces.Core;
using UiPath.Studio.Plugin.Git.Interfaces.UI;
using UiPath.Studio.Shared;
using UiPath.Studio.SourceControl.Shared.Services.UI;
using System.Threading.Tasks;
using Resources = UiPath.Studio.Plugin.Git.LocalizationResources.Resources;

namespace UiPath.Studio.Plugin.Git.Services.UI
{
    public class AddProjectUiService : BaseAddProjectUiService<IGitSourceControl>
    {
        private readonly ICommitUiService _checkInUiService;
        private readonly IDialogService _dialogService;
        private readonly IMessageBoxService _messageBoxService;
        private readonly IRepositoryInit _repositoryInit;

        public AddProjectUiService(
            IGitSourceControl versionControl,
            IRepositoryInit repositoryInit,
            IDialogService dialogService,
            ICommandFactory commandFactory,
            IProjectService projectService,
            IApplicationStateService applicationStateService,
            IResourceIconsService resourceIconsService,
            IRibbonManagementService ribbonManagementService,
            ISourceControlService sourceControlService,
            ICommitUiService checkInUiService,
            IMessageBoxService messageBoxService)
        : base(versionControl, commandFactory, projectService, applicationStateService, 
              resourceIconsService, ribbonManagementService, sourceControlService)
        {
            _repositoryInit = repositoryInit;
            _dialogService = dialogService;
            _checkInUiService = checkInUiService;
            _messageBoxService = messageBoxService;
        }

        protected override string AddCurrentProjectButtonDescription => Resources.AddToLocalRepository;
        protected override string AddCurrentProjectButtonTitle => Resources.InitRepositoryButtonTitle;
        protected override string IconKey => "GitAddRepositoryIcon";

        /// <summary>
        /// Each pass reopens the dialog at the last selected folder. Take project C:\A\B. Choosing
        /// C:\X shows a "not a parent" notice and loops. Choosing C:\A, which counts as a base of
        /// the project path, creates the repository there and exits. A folder for which IsValid
        /// returns true creates nothing, and the dialog reopens. Cancelling creates nothing, and
        /// the method still completes normally.
        /// </summary>
        protected override Task AddCurrentProject_ExecuteCore(string projectDir)
        {
            string repositoryFolder = projectDir;
            while (_dialogService.ShowSelectFolderDialog(Resources.InitRepositoryDescription, repositoryFolder, out string result) == true)
            {
                repositoryFolder = result;
                var isParentFolder = result.IsPathBaseOf(projectDir) || result.IsPathEqual(projectDir);
                var isValidRepository = _repositoryInit.IsValid(result);
                if (!isParentFolder)
                {
                     _messageBoxService.ShowInformation(Resources.AddSelectedNotAParent, Resources.GIT);
                }
                else if (!isValidRepository)
                {
                    _repositoryInit.Init(result);
                    break;
                }
            }
          
            return Task.CompletedTask;
        }
       
        /// <summary>
        /// The commit dialog is opened only if the commit command can execute for these arguments.
        /// The flag asks the commit flow to suppress feedback when there is nothing to commit.
        /// </summary>
        protected override async Task ShowCheckin()
        {
            var checkinCommandArgs = new CheckInCommandArgs
            {
                SurpressFeedbackOnNoChanges = true
            };

            if (_checkInUiService.CommitCommandCanExecute(checkinCommandArgs))
            {
                await _checkInUiService.CommitCommandExecuteAsync(checkinCommandArgs);
            }
        }
    }
}
