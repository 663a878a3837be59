/*
 * Provides the shared flow for opening a project from source control. A dashboard button, limited
 * to the global scope, is bound to a lazily created command that is enabled while edits are
 * allowed and the provider is not busy. Executing it offers to close any open project, stops if a
 * project is still open afterwards, and then hands over to the derived class's
 * CheckOut_ExecuteInternal. Derived classes can finish with OpenProjectAfterCheckOut, which opens
 * the project file found in the checkout folder or falls back to browsing that folder.
 */
using System;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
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
    public abstract class BaseCheckOutUiService<TSourceControl> : ICheckOutUiService
        where TSourceControl : ISourceControlProvider
    {
        protected readonly IApplicationCommands _applicationCommands;
        protected readonly IApplicationStateService _applicationStateService;
        protected readonly ICommandFactory _commandFactory;
        protected readonly IFileSystem _fileSystem;
        protected readonly IMessageBoxService _messageBoxService;
        protected readonly IProjectService _projectService;
        protected readonly IResourceIconsService _resourceIconsService;
        protected readonly TSourceControl _sourceControl;
        /// <summary>
        /// Created on the first read of CheckOutCommand and reused after that.
        /// </summary>
        private TaskCommand _checkOutCommand;

        /// <summary>
        /// Resolved to a brush through the resource icons service when the dashboard button is
        /// built.
        /// </summary>
        protected abstract string IconKey { get; }

        protected BaseCheckOutUiService(TSourceControl sourceControl,
            ICommandFactory commandFactory,
            IProjectService projectService,
            IApplicationStateService applicationStateService,
            IApplicationCommands applicationCommands,
            IMessageBoxService messageBoxService,
            IResourceIconsService resourceIconsService,
            IFileSystem fileSystem)
        {
            _sourceControl = sourceControl;
            _commandFactory = commandFactory;
            _projectService = projectService;
            _applicationStateService = applicationStateService;
            _applicationCommands = applicationCommands;
            _messageBoxService = messageBoxService;
            _resourceIconsService = resourceIconsService;
            _fileSystem = fileSystem;
        }

        public TaskCommand CheckOutCommand
            => _checkOutCommand ?? (
                _checkOutCommand = _commandFactory.CreateTaskCommand(
                    async () => await CheckOut_Execute(),
                    CheckOut_CanExecute
                )
            );

        /// <summary>
        /// These texts are formatted with the provider's display name and are virtual so derived
        /// classes can change the button wording.
        /// </summary>
        protected virtual string OpenProjectButtonDescription
            => string.Format(Resources.OpenProjectButtonDescription, _sourceControl.DisplayName);

        protected virtual string OpenProjectButtonLabel
            => Resources.OpenProjectButtonLabel;

        protected virtual string OpenProjectButtonTitle
            => string.Format(Resources.OpenProjectButtonTitle, _sourceControl.DisplayName);

        /// <summary>
        /// A new description object is built on every call, but all of them share the same cached
        /// command.
        /// </summary>
        public SourceControlDashboardButton GetCheckOutButtonDescription()
        {
            return new SourceControlDashboardButton
            {
                Scope = DashboardActionScope.GlobalOnly,
                ControlDescription = new DashboardButtonDescription
                {
                    Command = CheckOutCommand,
                    IsEnabled = true,
                    Description = OpenProjectButtonDescription,
                    Title = OpenProjectButtonTitle,
                    Label = OpenProjectButtonLabel,
                    IconBrush = _resourceIconsService.GetBrushFromKey(IconKey),
                }
            };
        }

        /// <summary>
        /// Disabled while edit operations are blocked or the provider is busy. An exception while
        /// reading either flag is traced and also disables the command.
        /// </summary>
        protected bool CheckOut_CanExecute()
        {
            try
            {
                return _applicationStateService.AllowEditOperations &&
                    !_sourceControl.IsBusy;
            }
            catch (Exception ex)
            {
                ex.Trace();
            }

            return false;
        }

        protected virtual string GetCheckOutDialogTitle()
            => string.Format(Resources.UriCheckOutDialogTitle2, _sourceControl.DisplayName);

        protected abstract Task CheckOut_ExecuteInternal();

        /// <summary>
        /// Resolves the folder to its full path and looks for a project file there. If one is
        /// found, it is opened. Otherwise a warning is shown, and the folder is browsed only when
        /// it holds at least one entry without the Hidden attribute. A folder that is empty or
        /// holds only hidden entries is left unopened.
        /// </summary>
        protected async Task OpenProjectAfterCheckOut(string checkOutDir)
        {
            var dirInfo = _fileSystem.DirectoryInfo.FromDirectoryName(checkOutDir);
            var projectFileName = _projectService.LookupProjectFile(dirInfo.FullName);

            if (!string.IsNullOrEmpty(projectFileName))
            {
                _applicationCommands.OpenCommand.Execute(
                    new ApplicationOpenFileArgs(projectFileName));
                // Execute returns nothing to await, so the command's Task property is awaited
                // instead. A null Task is replaced by a completed one.
                await (_applicationCommands.OpenCommand.Task ?? Task.CompletedTask);
            }
            else
            {
                _messageBoxService.ShowWarning(
                    string.Format(Resources.ProjectNotFoundInCheckOutDirWarning, dirInfo.FullName),
                    GetCheckOutDialogTitle());

                if (dirInfo.EnumerateFileSystemInfos().Where(f => !f.Attributes.HasFlag(FileAttributes.Hidden)).Any())
                {
                    _applicationCommands.OpenCommand.Execute(
                        new ApplicationBrowseFolderArgs(dirInfo.FullName));
                    await (_applicationCommands.OpenCommand.Task ?? Task.CompletedTask);
                }
            }
        }

        /// <summary>
        /// The close step runs only if the close command can execute. When a project is open, the
        /// user must confirm with the "Continue" button, and any other answer cancels the whole
        /// operation.
        /// </summary>
        internal async Task CheckOut_Execute()
        {
            if (_applicationCommands.CloseProjectCommand.CanExecute(null))
            {
                if (_projectService.CurrentProject != null)
                {
                    if (_messageBoxService.GetBuilder(Resources.CloseCurrentProjectWarning).WithImage(System.Windows.MessageBoxImage.Exclamation).WithButtonSet(System.Windows.MessageBoxButton.OKCancel, new MessageBoxButtonCaptions { Ok = Resources.Continue }).Show() != true)
                    {
                        return;
                    }
                }
                await _applicationCommands.CloseProjectCommand.ExecuteAsync(null);
            }

            // Closing can finish with the project still open. In that case the abort is traced and
            // the derived check-out never runs.
            if (_projectService.CurrentProject != null)
            {
                System.Diagnostics.Trace.WriteLine("Aborting 'Open from " + _sourceControl.GetType().Name + "' because a project is already opened.");
                return;
            }

            await CheckOut_ExecuteInternal();
        }
    }
}
