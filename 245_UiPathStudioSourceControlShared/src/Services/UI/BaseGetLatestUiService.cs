using System;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Shared.Interfaces;
using UiPath.Studio.SourceControl.Shared.Interfaces.UI;
using UiPath.Studio.SourceControl.Shared.LocalizationResources;

namespace UiPath.Studio.SourceControl.Shared.Services.UI
{
    /// <summary>
    /// The "get latest version" action: brings the newest version of a path (the whole working
    /// folder for none) from the repository, while edits are allowed and the provider is initialized.
    /// </summary>
    public class BaseGetLatestUiService<TSourceControl> : IGetLatestUiService where TSourceControl : ISourceControlProvider
    {
        private readonly TSourceControl _sourceControl;
        private readonly IControlDescriptionFactory _controlDescriptionFactory;
        private readonly IApplicationStateService _applicationStateService;

        public BaseGetLatestUiService(TSourceControl sourceControl,
            ICommandFactory commandFactory,
            IControlDescriptionFactory controlDescriptionFactory,
            IApplicationStateService applicationStateService)
        {
            _sourceControl = sourceControl;
            _controlDescriptionFactory = controlDescriptionFactory;
            _applicationStateService = applicationStateService;
            GetLatestVersionCommand = commandFactory.CreateTaskCommand<string>(GetLatestAsync, _ => GetLatestCanExecute());
        }

        public TaskCommand<string> GetLatestVersionCommand { get; }

        public ActionControlDescription CreateGetLatestControl(string file)
            => _controlDescriptionFactory.CreateCommandDescription(Resources.GetLatestVersion, GetLatestVersionCommand, file, "GetLatestIcon");

        public Task GetLatestAsync(string path) => _sourceControl.GetLatestAsync(path ?? _sourceControl.WorkingFolder);

        private bool GetLatestCanExecute()
        {
            try
            {
                return _applicationStateService.AllowEditOperations && _sourceControl.IsInitialized();
            }
            catch (Exception e)
            {
                e.Trace();
            }

            return false;
        }
    }
}
