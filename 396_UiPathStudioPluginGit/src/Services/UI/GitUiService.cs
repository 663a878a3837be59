/*
 * Assembles the Git source-control UI by combining the shared actions of the base class with
 * Git-specific controls for commit, push, pull, branch management, copy and signature, which come
 * from injected services. Status bar work is handed to the Git status bar service. The enumerating
 * methods are iterators or build their lists per call, so the services are called again each time
 * a sequence is enumerated.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Git.Interfaces.Core;
using UiPath.Studio.Plugin.Git.Interfaces.UI;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Shared.Interfaces.UI;
using UiPath.Studio.SourceControl.Shared.Services.UI;
using ProjectItemType = UiPath.Studio.Contracts.ProjectItems.ProjectItemType;

namespace UiPath.Studio.Plugin.Git.Services.UI
{
    public class GitUiService : BaseSourceControlUi<IGitSourceControl>, IGitUiService
    {
        private readonly IGitStatusBarService _gitStatusBarService;
        private readonly ICommitUiService _commitUiService;
        private readonly IPushUiService _pushUiService;
        private readonly IPullUiService _pullUiService;
        private readonly IManageBranchesService _manageBranchesService;
        private readonly ICopyProjectUiService _copyProjectUiService;
        private readonly ISignatureUiService _signatureUiService;
        public GitUiService(IGitSourceControl versionControl,
            BaseSourceControlUiDependencies dependencies,
            IGitStatusBarService gitStatusBarService,
            ICommitUiService commitUiService,
            IPushUiService pushUiService,
            IPullUiService pullUiService,
            IManageBranchesService manageBranchesService,
            ICopyProjectUiService copyProjectUiService,
            ISignatureUiService signatureUiService) : base(versionControl, dependencies)
        {
            _gitStatusBarService = gitStatusBarService;
            _commitUiService = commitUiService;
            _pushUiService = pushUiService;
            _pullUiService = pullUiService;
            _manageBranchesService = manageBranchesService;
            _copyProjectUiService = copyProjectUiService;
            _signatureUiService = signatureUiService;
        }

        /// <summary>
        /// Overrides the base priority with the constant 1.
        /// </summary>
        public override int DisplayPriority { get; } = 1;

        /// <summary>
        /// The base actions come first, and the branch-management control is appended only for
        /// project-level items (see GetAdvancedActions).
        /// </summary>
        public override IEnumerable<ActionControlDescription> EnumerateActions(IProjectItem projectItem)
        {
            return base.EnumerateActions(projectItem).Concat(GetAdvancedActions(projectItem));
        }

        /// <summary>
        /// Yields five buttons in a fixed order: check out, copy, add, disconnect, change
        /// signature. The check-out, add and disconnect buttons come from services held by the base
        /// class.
        /// </summary>
        public override IEnumerable<SourceControlDashboardButton> EnumerateDashboardActions()
        {
            yield return CheckOutUiService.GetCheckOutButtonDescription();
            yield return _copyProjectUiService.GetCopyToSourceControlButtonDescription();
            yield return AddProjectUiService.GetAddToSourceControlButtonDescription();
            yield return DisconnectProjectUiService.GetDisconnectButtonDescription();
            yield return _signatureUiService.GetChangeSignatureButtonDescription();
        }

        public override IEnumerable<(IStatusBarItemViewModel viewModel, string priority)> EnumerateStatusBarItems()
        {
            return _gitStatusBarService.GetStatusBarItemViewModels();
        }

        /// <summary>
        /// Any item type other than a project directory, project.json or UI project yields an empty
        /// sequence, so those items get no branch management.
        /// </summary>
        private IEnumerable<ActionControlDescription> GetAdvancedActions(IProjectItem projectItem)
        {
            switch (projectItem.ProjectItemType)
            {
                case ProjectItemType.ProjectDirectory:
                case ProjectItemType.ProjectJson:
                case ProjectItemType.UiProject:
                    yield return _manageBranchesService.CreateManageBranchesControl();
                    break;
            }
        }

        /// <summary>
        /// The add button comes before the copy button here, the reverse of the dashboard order.
        /// Only the ControlDescription part of each dashboard button is returned.
        /// </summary>
        public override IEnumerable<DashboardButtonDescription> GetAddButtons()
        {
            return new List<DashboardButtonDescription>
            {
                AddProjectUiService.GetAddToSourceControlButtonDescription().ControlDescription,
                _copyProjectUiService.GetCopyToSourceControlButtonDescription().ControlDescription,
            };
        }

        /// <summary>
        /// Commit, push and pull always come first, followed by whatever the base class yields for
        /// the same item. The commit control is created with a null argument.
        /// </summary>
        public override IEnumerable<ActionControlDescription> EnumerateActions(System.IO.Abstractions.FileSystemInfoBase item)
        {
            yield return _commitUiService.CreateCommitControl(null);
            yield return _pushUiService.CreatePushControl();
            yield return _pullUiService.CreatePullControl();

            foreach (var action in base.EnumerateActions(item))
            {
                yield return action;
            }
        }
    }
}
