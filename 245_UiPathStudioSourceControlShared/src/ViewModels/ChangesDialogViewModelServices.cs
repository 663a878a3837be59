/*
 * Groups the dependencies that the changes dialog view model needs, so they can be injected as one
 * argument. That constructor uses the command factory to create its commands, the tree factory to
 * build its tree, and the show-changes and control-description services for diffs and menu
 * entries.
 */
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts;
using ActionControlDescription = UiPath.Studio.Contracts.Desktop.ActionControlDescription;
using UiPath.Studio.SourceControl.Shared.Interfaces;
using UiPath.Studio.SourceControl.Shared.Interfaces.UI;
using UiPath.Studio.SourceControl.Shared.ViewModels.ChangesTree;

namespace UiPath.Studio.SourceControl.Shared.ViewModels
{
    public class ChangesDialogViewModelServices
    {
        public ChangesDialogViewModelServices(ChangesTreeViewModel.Factory treeFactory,
            IShowChangesUiService showChangesUiService,
            ICommandFactory commandFactory,
            IControlDescriptionFactory controlDescriptionFactory,
            ISettingsService settingsService)
        {
            TreeFactory = treeFactory;
            ShowChangesUiService = showChangesUiService;
            CommandFactory = commandFactory;
            ControlDescriptionFactory = controlDescriptionFactory;
            SettingsService = settingsService;
        }

        public ICommandFactory CommandFactory { get; }

        public IControlDescriptionFactory ControlDescriptionFactory { get; }

        public ISettingsService SettingsService { get; }

        public IShowChangesUiService ShowChangesUiService { get; }

        /// <summary>
        /// Called with the dialog view model as its client to create the changes tree.
        /// </summary>
        public ChangesTreeViewModel.Factory TreeFactory { get; }
    }
}
