/*
 * Provides the undo action for source control: a lazily created command that runs for a clicked
 * path. It loads all pending changes from the provider, preselects those related to the path in an
 * undo dialog, and reverts the confirmed selection together with its related changes. The command
 * is enabled only while the application allows edits and the provider is initialized. Busy
 * indicators cover both provider calls, and a success entry goes to the output log once the undo
 * finishes.
 */
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Shared.Interfaces;
using UiPath.Studio.SourceControl.Shared.Interfaces.UI;
using UiPath.Studio.Analytics.Events;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Logs;
using UiPath.Models;
using UiPath.Shared;
using System;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Studio.App.Desktop.MVVM.Commands;


namespace UiPath.Studio.SourceControl.Shared.Services.UI
{
    public class BaseUndoUiService<TSourceControl> : IUndoUiService where TSourceControl : ISourceControlProvider
    {
        private readonly IApplicationStateService _applicationStateService;
        private readonly IBusyService _busyService;
        private readonly IControlDescriptionFactory _controlDescriptionFactory;
        private readonly ICommandFactory _commandFactory;
        private readonly IMessageBoxService _messageBoxService;
        private readonly IOutputLoggerService _outputLoggerService;
        private readonly IRelatedChangesService _relatedChangesService;
        private readonly TSourceControl _sourceControl;
        private readonly ISourceControlDialogService _sourceControlDialogService;
        private TaskCommand<string> _undoCommand;

        public BaseUndoUiService(TSourceControl sourceControl,
            ICommandFactory commandFactory,
            IControlDescriptionFactory controlDescriptionFactory,
            IApplicationStateService applicationStateService,
            IBusyService busyService,
            IMessageBoxService messageBoxService,
            IRelatedChangesService relatedChangesService,
            ISourceControlDialogService sourceControlDialogService,
            IOutputLoggerService outputLoggerService)
        {
            _sourceControl = sourceControl;
            _commandFactory = commandFactory;
            _controlDescriptionFactory = controlDescriptionFactory;
            _applicationStateService = applicationStateService;
            _busyService = busyService;
            _messageBoxService = messageBoxService;
            _relatedChangesService = relatedChangesService;
            _sourceControlDialogService = sourceControlDialogService;
            _outputLoggerService = outputLoggerService;
        }

        /// <summary>
        /// Created on first access and cached, so every control from CreateUndoControl shares one
        /// command. The parameter is the path handed to Undo_Execute.
        /// </summary>
        public TaskCommand<string> UndoCommand
        {
            get
            {
                return _undoCommand ?? (_undoCommand = _commandFactory.CreateTaskCommand<string>(
                           async param =>
                           {
                               await Undo_Execute(param);
                           },
                           param => Undo_CanExecute()));
            }
        }
        public ActionControlDescription CreateUndoControl(string file)
        {
            return _controlDescriptionFactory.CreateCommandDescription(
                LocalizationResources.Resources.UndoLauncher,
                UndoCommand,
                file,
                "UndoIcon");
        }
        /// <summary>
        /// An exception from either check is traced, and the command then reports itself as
        /// disabled.
        /// </summary>
        protected bool Undo_CanExecute()
        {
            try
            {
                return _applicationStateService.AllowEditOperations
                       && _sourceControl.IsInitialized();
            }
            catch (Exception e)
            {
                e.Trace();
            }
            return false;
        }

        internal async Task Undo_Execute(string path)
        {
            IChange[] allChanges;

            using (_busyService.Begin(LocalizationResources.Resources.GettingChangesBusyMessage))
            {
                // Materialized once so the same snapshot feeds the empty check, the dialog and the
                // related-change expansion.
                allChanges = (await _sourceControl.GetChangesAsync()).ToArray();
            }

            // With no pending changes, the user only sees an information message, and no dialog
            // opens.
            if (!allChanges.Any())
            {
                _messageBoxService.ShowInformation(LocalizationResources.Resources.ProjectHasNoChanges);
                return;
            }

            // The dialog lists every change but starts with only those the related-changes service
            // links to the clicked path.
            var pathRelatedChanges = _relatedChangesService.GetPathRelatedChanges(path, allChanges);
         
            var args = new UndoDialogArgs
            {
                Changes = allChanges,
                SelectedChanges = pathRelatedChanges
            };

            var selection = _sourceControlDialogService.ShowUndoDialog(args);
            // A null result, or any dialog result other than true, returns without touching the
            // working copy.
            if (selection?.DialogResult != true)
            {
                return;
            }

            var changes = selection.SelectedChanges;
            // Expands the user's choice against the full change list, so changes related to the
            // chosen ones are reverted too even if they were left unticked.
            IChange[] relatedChanges = _relatedChangesService.WithRelatedChanges(allChanges, changes);

            using (_busyService.Begin(LocalizationResources.Resources.UndoBusyMessage))
            {
                await _sourceControl.UndoChangesAsync(relatedChanges);
            }
            // Logged only after UndoChangesAsync completes. If it throws, the exception leaves the
            // method and nothing is logged.
            _outputLoggerService.Log(new LogEventArgs(DateTime.Now, LocalizationResources.Resources.UndoSuccessMessage, LogLevel.Success));
        }
    }
}
