/*
 * Adds a "show history" action to the source-control UI. The constructor builds one task command
 * that takes a path, asks the derived provider class for that path's history entries, and loads
 * them into a dialog view model while a busy indicator is shown. It then opens the history dialog.
 * The same instance is handed to the view-model factory as the IRevisionDiffService, so the dialog
 * calls back into the derived class's Diff to compare two revisions. Subclasses supply only
 * Enumerate and Diff, and CreateShowHistoryControl wraps the shared command in a control
 * description for one path.
 */
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Shared.Interfaces;
using UiPath.Studio.SourceControl.Shared.Interfaces.UI;
using UiPath.Studio.SourceControl.Shared.Models;
using UiPath.Studio.SourceControl.Shared.ViewModels;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Studio.SourceControl.Contracts.Models;
using UiPath.Studio.App.Desktop.Analytics;
using UiPath.Studio.App.Desktop.MVVM.Commands;


namespace UiPath.Studio.SourceControl.Shared.Services.UI
{
    public abstract partial class BaseShowHistoryUiService<TSourceControl> : IShowHistoryUiService, IRevisionDiffService
        where TSourceControl : ISourceControlProvider
    {
        protected readonly ICommandFactory _commandFactory;
        private readonly IBusyService _busyService;
        protected readonly IControlDescriptionFactory _controlDescriptionFactory;
        protected readonly ISourceControlDialogService _dialogService;
        protected readonly TSourceControl _sourceControl;
        /// <summary>
        /// Receives this service itself, typed as IRevisionDiffService, so the created history view
        /// model can request diffs between revisions.
        /// </summary>
        protected readonly Func<IRevisionDiffService, HistoryDialogViewModel> _viewModelFactory;

        public BaseShowHistoryUiService(
            TSourceControl sourceControl,
            IControlDescriptionFactory controlDescriptionFactory,
            ISourceControlDialogService dialogService,
            ICommandFactory commandFactory,
            IBusyService busyService,
            Func<IRevisionDiffService, HistoryDialogViewModel> viewModelFactory)
        {
            _sourceControl = sourceControl;
            _controlDescriptionFactory = controlDescriptionFactory;
            _dialogService = dialogService;
            _commandFactory = commandFactory;
            _busyService = busyService;
            _viewModelFactory = viewModelFactory;

            // Created once in the constructor and shared by every control that
            // CreateShowHistoryControl returns. The path arrives as the command parameter, and
            // executions are recorded for analytics under the given event name.
            ShowHistoryCommand = commandFactory
                .CreateTaskCommand<string>(ShowHistoryExecute, ShowHistoryCanExecute)
                .WithAnalytics("SourceControl_ShowHistory");
        }

        public TaskCommand<string> ShowHistoryCommand { get; }

        /// <summary>
        /// Pairs the shared command with this path, the localized launcher label and the icon key,
        /// so each explorer item gets its own control over the same command.
        /// </summary>
        public ActionControlDescription CreateShowHistoryControl(string path)
        {
            return _controlDescriptionFactory.CreateCommandDescription(
                LocalizationResources.Resources.ShowHistoryLauncherLabel,
                ShowHistoryCommand,
                path,
                "ShowHistoryIcon");
        }

        /// <summary>
        /// The view model gets its root path first, then its items. The busy scope covers only the
        /// enumeration and SetItems and is disposed before the dialog opens. If Enumerate throws,
        /// the using block still ends the busy state and no dialog is shown.
        /// </summary>
        private async Task ShowHistoryExecute(string path)
        {
            var vm = _viewModelFactory(this).WithRootPath(path);
            using (_busyService.Begin(UiPath.Studio.App.Desktop.LocalizationResources.strings.LoadingBusyMessage))
            {
                var versions = await Enumerate(path);
                vm.SetItems(versions);
            }
            _dialogService.ShowHistoryDialog(vm);
        }

        /// <summary>
        /// Provider-specific comparison of two revisions. The history view model calls it through
        /// IRevisionDiffService.
        /// </summary>
        public abstract Task<IReadOnlyCollection<IChange>> Diff(Revision newer, Revision older);

        /// <summary>
        /// The path defaults to null, but ShowHistoryExecute always passes the command parameter it
        /// received.
        /// </summary>
        protected abstract Task<IReadOnlyCollection<HistoryItem>> Enumerate(string path = null);
    }
}
