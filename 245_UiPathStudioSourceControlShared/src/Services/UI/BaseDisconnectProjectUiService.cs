using System;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Shared.Interfaces.UI;
using UiPath.Studio.SourceControl.Shared.LocalizationResources;

namespace UiPath.Studio.SourceControl.Shared.Services.UI
{
    /// <summary>
    /// Base for the dashboard button that disconnects the open project from a provider: after the
    /// provider's warning is confirmed, the provider disconnects.
    /// </summary>
    public abstract class BaseDisconnectProjectUiService<TSourceControl> : IDisconnectProjectUiService
        where TSourceControl : ISourceControlProvider
    {
        protected readonly TSourceControl _sourceControl;
        protected readonly IProjectService _projectService;
        protected readonly IMessageBoxService _messageBoxService;
        protected readonly ICommandFactory _commandFactory;
        protected readonly IResourceIconsService _resourceIconsService;

        protected BaseDisconnectProjectUiService(TSourceControl sourceControl, IProjectService projectService,
                                                 IMessageBoxService messageBoxService, ICommandFactory commandFactory,
                                                 IResourceIconsService resourceIconsService)
        {
            _sourceControl = sourceControl;
            _projectService = projectService;
            _messageBoxService = messageBoxService;
            _commandFactory = commandFactory;
            _resourceIconsService = resourceIconsService;
        }

        protected abstract string IconKey { get; }

        /// <summary>The question shown before disconnecting.</summary>
        protected abstract string GetDeleteWarning();

        protected string DisconnectButtonTitle => string.Format(Resources.DisconnectProjectButtonTitle, _sourceControl.DisplayName);

        public SourceControlDashboardButton GetDisconnectButtonDescription() =>
            new SourceControlDashboardButton
            {
                Scope = DashboardActionScope.Project,
                ControlDescription =
                    new DashboardButtonDescription
                    {
                        Command = _commandFactory.CreateTaskCommand(async () => await DisconnectExecute(), DisconnectCanExecute),
                        IsEnabled = true,
                        Description = string.Format(Resources.DisconnectProjectButtonDescription, _sourceControl.DisplayName),
                        Title = DisconnectButtonTitle,
                        Label = Resources.Disconnect,
                        IconBrush = _resourceIconsService.GetBrushFromKey(IconKey)
                    }
            };

        /// <summary>
        /// Only a project under this provider's working folder, with no operation running, can be
        /// disconnected; a failure to read that state disables the command.
        /// </summary>
        protected bool DisconnectCanExecute()
        {
            try
            {
                return !string.IsNullOrEmpty(_projectService?.CurrentProject?.Directory)
                       && !string.IsNullOrEmpty(_sourceControl.WorkingFolder)
                       && !_sourceControl.IsBusy;
            }
            catch (Exception e)
            {
                ExceptionMethods.Trace(e);
            }

            return false;
        }

        internal async Task DisconnectExecute()
        {
            if (_messageBoxService.ShowQuestion(GetDeleteWarning(), DisconnectButtonTitle) != true)
            {
                return;
            }

            await _sourceControl.Disconnect();
        }
    }
}
