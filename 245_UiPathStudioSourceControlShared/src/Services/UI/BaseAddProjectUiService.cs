/*
 * Base for the dashboard action that places the open project under a specific source-control
 * provider. GetAddButtons and GetAddToSourceControlButtonDescription wrap a command from
 * CreateAddProjectCommand in a project-scoped button whose texts name the provider. The command
 * may run only when edits are allowed, the shared service agrees, a project directory is open and
 * the provider is idle. Running it calls the subclass's AddCurrentProject_ExecuteCore, sets the
 * working folder, hides the dashboard if the provider is then initialized, and ends with
 * ShowCheckin.
 */
using System;
using System.Collections.Generic;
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
    public abstract class BaseAddProjectUiService<TSourceControl> : IAddProjectUiService, IAddCommandProvider
        where TSourceControl : ISourceControlProvider
    {
        protected readonly IApplicationStateService _applicationStateService;
        protected readonly ICommandFactory _commandFactory;
        protected readonly IProjectService _projectService;
        protected readonly IResourceIconsService _resourceIconsService;
        protected readonly IRibbonManagementService _ribbonManagementService;
        protected readonly TSourceControl _sourceControl;
        protected readonly ISourceControlService _sourceControlService;

        protected BaseAddProjectUiService(
            TSourceControl sourceControl,
            ICommandFactory commandFactory,
            IProjectService projectService,
            IApplicationStateService applicationStateService,
            IResourceIconsService resourceIconsService,
            IRibbonManagementService ribbonManagementService,
            ISourceControlService sourceControlService
        )
        {
            _sourceControl = sourceControl;
            _commandFactory = commandFactory;
            _projectService = projectService;
            _applicationStateService = applicationStateService;
            _resourceIconsService = resourceIconsService;
            _ribbonManagementService = ribbonManagementService;
            _sourceControlService = sourceControlService;
        }

        /// <summary>
        /// Virtual, so subclasses can replace the texts; the defaults insert the provider's display
        /// name into localized formats.
        /// </summary>
        protected virtual string AddCurrentProjectButtonDescription =>
            string.Format(Resources.AddCurrentProjectButtonDescription, _sourceControl.DisplayName);

        protected virtual string AddCurrentProjectButtonTitle =>
            string.Format(Resources.AddCurrentProjectButtonTitle, _sourceControl.DisplayName);

        /// <summary>
        /// Key passed to the resource icons service to obtain the button's brush.
        /// </summary>
        protected abstract string IconKey { get; }


        /// <summary>
        /// Each call creates a new command instance, so buttons from separate calls do not share
        /// one command.
        /// </summary>
        public SourceControlDashboardButton GetAddToSourceControlButtonDescription() =>
            new SourceControlDashboardButton
            {
                Scope = DashboardActionScope.Project,
                ControlDescription =
                    new DashboardButtonDescription
                    {
                        Command = CreateAddProjectCommand(),
                        IsEnabled = true,
                        Description = AddCurrentProjectButtonDescription,
                        Title = AddCurrentProjectButtonTitle,
                        Label = Resources.Add,
                        IconBrush = _resourceIconsService.GetBrushFromKey(IconKey)
                    }
            };

        public TaskCommand CreateAddProjectCommand() => _commandFactory.CreateTaskCommand(
            async () => await AddCurrentProject_Execute(),
            () => AddCurrentProject_CanExecute());

        /// <summary>
        /// Any exception while reading the project directory or busy state is traced and the
        /// command is reported as not executable.
        /// </summary>
        protected bool AddCurrentProject_CanExecute()
        {
            if (!_applicationStateService.AllowEditOperations)
            {
                return false;
            }

            if (!_sourceControlService.AddCurrentProjectCanExecute())
            {
                return false;
            }

            try
            {
                // A null project service, a null project, or a null or empty directory all disable
                // the command.
                return !string.IsNullOrEmpty(_projectService?.CurrentProject?.Directory) && !_sourceControl.IsBusy;
            }
            catch (Exception e)
            {
                ExceptionMethods.Trace(e);
            }

            return false;
        }

        internal async Task AddCurrentProject_Execute()
        {
            // An empty directory string passes this check; only the can-execute check excludes it.
            var rootDir = _projectService?.CurrentProject?.Directory!;
            if (rootDir == null)
            {
                return;
            }

            // Cancellation is swallowed and execution continues to ShowCheckin; any other
            // exception propagates after the finally block, skipping ShowCheckin.
            try
            {
                await AddCurrentProject_ExecuteCore(rootDir);
                // Runs only after the provider-specific add completes, so a cancelled or failed
                // add leaves the working folder unchanged.
                await _sourceControlService.SetWorkingFolder(rootDir);
            }
            catch (OperationCanceledException)
            {
                // Do nothing
            }
            finally
            {
                // The dashboard is hidden whenever the provider is initialized at this point, even
                // after cancellation or failure.
                if (_sourceControl.IsInitialized())
                {
                    _ribbonManagementService.HideDashboard();
                }
            }

            // Reached after success and after a cancellation alike.
            await ShowCheckin();
        }

        /// <summary>
        /// Performs the provider-specific setup for projectDir; throwing OperationCanceledException
        /// ends the action quietly.
        /// </summary>
        protected abstract Task AddCurrentProject_ExecuteCore(string projectDir);

        protected abstract Task ShowCheckin();

        /// <summary>
        /// Returns a single entry: the description inside the project-scoped button built above.
        /// </summary>
        public IEnumerable<DashboardButtonDescription> GetAddButtons()
        {
            return new List<DashboardButtonDescription> { GetAddToSourceControlButtonDescription().ControlDescription };
        }
    }
}
