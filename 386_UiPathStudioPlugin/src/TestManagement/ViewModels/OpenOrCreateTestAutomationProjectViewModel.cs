using System.Linq;
using System.Threading.Tasks;
using UiPath.Studio.App.Desktop.Commands;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.TestManagement.LocalizationResources;
using UiPath.Studio.Shared.ViewModels;

namespace UiPath.Studio.Plugin.TestManagement.ViewModels
{
    /// <summary>
    /// The dialog shown when SAP Solution Manager asks for a test case while no project is open: OK lets the
    /// user pick a project file and opens it; the dialog closes with true once a project is open.
    /// </summary>
    public class OpenOrCreateTestAutomationProjectViewModel : DialogViewModelBase
    {
        private const string ProjectFileExtension = ".json";

        private readonly IDialogService _dialogService;
        private readonly IOpenCloseCommandsService _openCloseCommandsService;
        private readonly IProjectService _projectService;

        public delegate OpenOrCreateTestAutomationProjectViewModel Factory();

        public OpenOrCreateTestAutomationProjectViewModel(
            ICommandFactory commandFactory,
            IDialogService dialogService,
            IOpenCloseCommandsService openCloseCommandsService,
            IProjectService projectService) : base(commandFactory)
        {
            _dialogService = dialogService;
            _openCloseCommandsService = openCloseCommandsService;
            _projectService = projectService;
            Title = strings.OpenOrCreateProject_Title;
        }

        public string Message => strings.OpenOrCreateProject_Message;

        /// <summary>Stays open when the user picks no file or the file opens no project.</summary>
        protected override async Task<bool> OkCommand_ExecuteAsync(object parameter)
        {
            var options = new[] { new PersistenceOptions(ProjectFileExtension) { FileDescription = "project.json", Filters = new[] { ProjectFileExtension } } };
            if (_dialogService.ShowOpenDialog(strings.OpenOrCreateProject_Open, options, out _, out var files) != true || files?.FirstOrDefault() is not string projectFile)
            {
                return false;
            }

            await _openCloseCommandsService.OpenProjectFromPath(projectFile);
            if (_projectService.CurrentProject == null)
            {
                return false;
            }

            RequestClose(true);
            return true;
        }
    }
}
