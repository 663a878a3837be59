/*
 * Drives the status-bar branch button, whose label is the current branch name and whose popup
 * lists local and remote branches, plus entries for managing branches and remotes, pulling and
 * pushing. While the item is registered, it subscribes to branch changes, pushes and checkouts,
 * and each of these rebuilds the list through GetBranches. Unregistering removes the same three
 * handlers. GetBranches reads the repository through the current Git session and gives up when
 * there is no session or the session's token is cancelled. Picking a branch runs the checkout
 * command, which is gated by the application allowing edit operations. After that checkout, the
 * list is always rebuilt.
 */
using UiPath.Studio.Plugin.Git;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using LibGit2Sharp;
using UiPath.Shared.Threading;
using UiPath.Studio.App.Desktop.ContextMenu;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop.StatusBar.ViewModels;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Git.Interfaces.Core;
using UiPath.Studio.Plugin.Git.Interfaces.UI;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using Resources = UiPath.Studio.Plugin.Git.LocalizationResources.Resources;
using UiPath.Shared.EnumerableExtensions;
using UiPath.Shared.Extensions;

namespace UiPath.Studio.Plugin.Git.ViewModels.StatusBarItems
{
    public class GitBranchesItemViewModel : StatusBarPopupButtonViewModel
    {
        private readonly IResourceIconsService _resourceIconsService;
        private readonly IGitSourceControl _gitSourceControl;
        private readonly IManageBranchesService _manageBranchesService;
        private readonly IManageRemotesService _manageRemotesService;
        private readonly IPushUiService _pushUiService;
        private readonly IPullUiService _pullUiService;
        private readonly IAsyncCommand<string> _checkoutCommand;

        public GitBranchesItemViewModel(
            IResourceIconsService resourceIconsService,
            IGitSourceControl gitSourceControl,
            IManageBranchesService manageBranchesService,
            IManageRemotesService manageRemotesService,
            IApplicationStateService applicationStateService,
            IPushUiService pushUiService,
            IPullUiService pullUiService,
            ICommandFactory commandFactory)
        {
            _resourceIconsService = resourceIconsService;
            _gitSourceControl = gitSourceControl;
            _manageBranchesService = manageBranchesService;
            _manageRemotesService = manageRemotesService;
            _pushUiService = pushUiService;
            _pullUiService = pullUiService;
            // The command parameter is the branch's friendly name, taken from the menu item's
            // CommandParameter. The can-execute test ignores that parameter and only asks whether
            // edit operations are allowed.
            _checkoutCommand = commandFactory.CreateTaskCommand<string>(CheckoutSelectedBranch, _ => applicationStateService.AllowEditOperations);
        }

        /// <summary>
        /// The method is async void because it overrides a void hook. The first branch list is
        /// loaded after the handlers are attached, so an update that arrives during that load also
        /// triggers a refresh.
        /// </summary>
        public override async void OnItemRegistered()
        {
            base.OnItemRegistered();

            IconBrush = _resourceIconsService.GetBrushFromKey("ManageBranchesIcon");
            _manageBranchesService.BranchesUpdated += ManageBranchesService_BranchesUpdated;
            _pushUiService.PushExecuted += PushUiService_PushExecuted;
            _gitSourceControl.ProjectUpdated += OnProjectUpdated;
            await GetBranches();
        }

        /// <summary>
        /// Only checkouts refresh here. The refresh is started without awaiting it, so the event
        /// handler returns immediately.
        /// </summary>
        private void OnProjectUpdated(object sender, ProjectOperationEventArgs e)
        {
            if (e.OperationType == OperationType.Checkout)
                GetBranches().DoNotAwait();
        }

        private async void PushUiService_PushExecuted(object sender, EventArgs e)
        {
            await GetBranches();
        }

        private async void ManageBranchesService_BranchesUpdated(object sender, EventArgs e)
        {
            await GetBranches();
        }

        public override void OnItemUnregistered()
        {
            base.OnItemUnregistered();

            _manageBranchesService.BranchesUpdated -= ManageBranchesService_BranchesUpdated;
            _pushUiService.PushExecuted -= PushUiService_PushExecuted;
            _gitSourceControl.ProjectUpdated -= OnProjectUpdated;
        }

        /// <summary>
        /// ToList forces the enumeration inside ExecuteAsync, so the branches are all read within
        /// the session call. The cancellation check after the await keeps a cancelled session from
        /// overwriting the menu with partial results.
        /// </summary>
        private async Task GetBranches()
        {
            var session = _gitSourceControl.GetCurrentSession();
            if (session == null)
            {
                return;
            }

            var (branches, currentBranchName, isHeadDetached, isHeadUnborn) = await session
                .ExecuteAsync(r => (EnumerateBranches(r, session.CancellationToken).ToList(),
                    r.Head.FriendlyName, r.Info.IsHeadDetached, r.Info.IsHeadUnborn));

            if (session.CancellationToken.IsCancellationRequested)
            {
                return;
            }

            // A detached HEAD shows a localized placeholder instead of HEAD's friendly name.
            Label = isHeadDetached ? Resources.GitBranchesItemViewModel_GetBranches_NoBranchName : currentBranchName;
            // Suppose the branches are main and dev, with main current. Then main is checked and
            // disabled, and dev is enabled and checks out "dev" through the shared command.
            MenuItems = new ObservableCollection<IContextMenuItemViewModel>(branches.Select(branchName =>
                new CheckableContextMenuItemViewModel
                {
                    Icon = null,
                    Header = branchName,
                    IsCheckable = true,
                    Command = _checkoutCommand,
                    CommandParameter = branchName,
                    IsChecked = branchName == currentBranchName,
                    IsEnabled = branchName != currentBranchName
                }));

            // When the repository lists no branches, the menu still shows the current head name as
            // a single checked, disabled entry without a command.
            if (!MenuItems.Any())
            {
                MenuItems.Add(new CheckableContextMenuItemViewModel
                {
                    Icon = null,
                    Header = currentBranchName,
                    IsCheckable = true,
                    IsChecked = true,
                    IsEnabled = false
                });
            }

            DefaultMenuItems().ForEach(menuItem => MenuItems.Add(menuItem));
        }

        /// <summary>
        /// The finally block rebuilds the list even if the checkout throws, so the check marks
        /// follow whatever branch is actually current. The exception still propagates after the
        /// refresh.
        /// </summary>
        private async Task CheckoutSelectedBranch(string branchName)
        {
            var session = _gitSourceControl.GetCurrentSession();
            if (session == null)
            {
                return;
            }
            try
            {
                await _manageBranchesService.CheckoutSelectedBranch(session, branchName);
            }
            finally
            {
                await GetBranches();
            }
        }

        private ICollection<IContextMenuItemViewModel> DefaultMenuItems()
        {
            return new List<IContextMenuItemViewModel> 
            {
                new ContextMenuSeparatorViewModel(),
                new ContextMenuItemViewModel(_manageBranchesService.CreateManageBranchesControl()),
                new ContextMenuItemViewModel(_manageRemotesService.CreateManageRepositoriesControl()),
                new ContextMenuItemViewModel(_pullUiService.CreatePullControl()),
                new ContextMenuItemViewModel(_pushUiService.CreatePushControl()),
            };
        }

        /// <summary>
        /// This iterator is lazy and stops early once the token is cancelled. In that case it
        /// yields only the names read so far.
        /// </summary>
        private IEnumerable<string> EnumerateBranches(IRepository r, System.Threading.CancellationToken token)
        {
            foreach (var branch in r.Branches)
            {
                if (token.IsCancellationRequested)
                {
                    yield break;
                }

                yield return branch.FriendlyName;
            }
        }
    }
}
