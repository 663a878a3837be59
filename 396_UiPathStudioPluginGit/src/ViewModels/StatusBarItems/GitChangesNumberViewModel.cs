/*
 * Binds the status-bar changes-count item to the Git plugin and reuses the shared source-control
 * base for counting and display. The constructor passes a generic check-in service to the base,
 * but also keeps the Git commit UI service. On registration, the item's command is assigned after
 * the base registration runs. That order makes the final command open the Git commit flow with
 * ICheckInCommandArgs, and the commit service's can-execute check decides when it is enabled.
 */
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Git.Interfaces.Core;
using UiPath.Studio.Plugin.Git.Interfaces.UI;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Shared.Interfaces.UI;
using System;
using System.Timers;
using Resources = UiPath.Studio.Plugin.Git.LocalizationResources.Resources;
using UiPath.Studio.App.Desktop.StatusBar.ViewModels;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.SourceControl.Shared.Interfaces;
using UiPath.Studio.SourceControl.Shared.ViewModels.StatusBarItems;
using UiPath.Studio.Contracts.Wrappers;

namespace UiPath.Studio.Plugin.Git.ViewModels.StatusBarItems
{
    internal class GitChangesNumberViewModel : SourceControlChangesNumberViewModel<IGitSourceControl>
    {
        private readonly ICommitUiService _commitUiService;

        /// <summary>
        /// Initializes a new instance of the <see cref="GitChangesNumberViewModel"/> class.
        /// </summary>
        /// <param name="sourceControlProvider">The source control provider service.</param>
        /// <param name="resourceIconsService">The resource icon services.</param>
        /// <param name="dispatcherService">The dispatcher service</param>
        /// <param name="projectUIService">The project manager service.</param>
        /// <param name="checkInUiService">The check in ui service.</param>
        public GitChangesNumberViewModel(
            IGitSourceControl sourceControlProvider,
            IResourceIconsService resourceIconsService,
            IDispatcherService dispatcherService,
            IProjectUIService projectUIService,
            ICheckInUiService<IDialogCheckInArgsFactory> checkInUiService,
            ICommitUiService commitUiService,
            ICommandFactory commandFactory,
            Func<IDispatcherTimer> dispatcherTimerFactory,
            IUnversionedFilesService unversionedFilesService)
            : base(sourceControlProvider, resourceIconsService, dispatcherService, projectUIService, checkInUiService, commandFactory, dispatcherTimerFactory, unversionedFilesService)
        {
            _commitUiService = commitUiService;
        }

        public override void OnItemRegistered()
        {
            base.OnItemRegistered();

            // This assignment comes after base.OnItemRegistered, so it is the command left on the
            // item once registration completes.
            Command = _commandFactory.CreateTaskCommand<ICheckInCommandArgs>(_commitUiService.CommitCommandExecuteAsync, _commitUiService.CommitCommandCanExecute);
        }
    }
}
