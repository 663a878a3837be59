/*
 * Shows on a status-bar button how many local commits have not been pushed, and the button's
 * command runs the push UI. The count is recomputed when the item registers, after a push, a
 * branch change, a commit and a project refresh completion. Each recount reads the repository
 * through the current session. When HEAD tracks a remote branch with known ahead/behind counts,
 * those counts are used. Otherwise the code walks HEAD's first-parent history until it reaches the
 * tip of any remote branch.
 */
using UiPath.Studio.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using LibGit2Sharp;
using UiPath.Studio.App.Desktop.StatusBar.ViewModels;
using UiPath.Studio.Plugin.Git.Interfaces.Core;
using UiPath.Studio.Plugin.Git.Interfaces.UI;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using Resources = UiPath.Studio.Plugin.Git.LocalizationResources.Resources;

namespace UiPath.Studio.Plugin.Git.ViewModels.StatusBarItems
{
    public class GitUnpushedCommitsViewModel : StatusBarButtonViewModel
    {
        private readonly IGitSourceControl _gitSourceControl;
        private readonly IManageBranchesService _manageBranchesService;
        private readonly IResourceIconsService _resourceIconsService;
        private readonly IPushUiService _pushUiService;
        private readonly IProjectUIService _projectUiService;

        public GitUnpushedCommitsViewModel(
            IGitSourceControl gitSourceControl,
            IManageBranchesService manageBranchesService,
            IResourceIconsService resourceIconsService,
            IPushUiService pushUiService,
            ICommandFactory commandFactory,
            IProjectUIService projectUiService)
        {
            _gitSourceControl = gitSourceControl;
            _manageBranchesService = manageBranchesService;
            _resourceIconsService = resourceIconsService;
            _pushUiService = pushUiService;
            _projectUiService = projectUiService;

            Command = commandFactory.CreateTaskCommand(pushUiService.PushCommandExecuteAsync, pushUiService.PushCommandCanExecute);
        }

        public override void OnItemRegistered()
        {
            base.OnItemRegistered();

            CheckForCommits();

            IconBrush = _resourceIconsService.GetBrushFromKey("PushChangesIcon");
            _gitSourceControl.ProjectUpdated += GitSourceControl_ProjectUpdated;
            _manageBranchesService.BranchesUpdated += ManageBranchesService_BranchesUpdated;
            _pushUiService.PushExecuted += PushUiService_PushExecuted;
            _projectUiService.RefreshCompleted += ProjectUIService_RefreshCompleted;
        }

        private void PushUiService_PushExecuted(object sender, EventArgs e)
        {
            CheckForCommits();
        }

        private void ManageBranchesService_BranchesUpdated(object sender, EventArgs e)
        {
            CheckForCommits();
        }

        private void GitSourceControl_ProjectUpdated(object sender, ProjectOperationEventArgs e)
        {
            if (e.OperationType == OperationType.Commit)
                CheckForCommits();
        }

        private void ProjectUIService_RefreshCompleted(object sender, EventArgs e)
        {
            CheckForCommits();
        }

        public override void OnItemUnregistered()
        {
            base.OnItemUnregistered();

            _gitSourceControl.ProjectUpdated -= GitSourceControl_ProjectUpdated;
            _manageBranchesService.BranchesUpdated -= ManageBranchesService_BranchesUpdated;
            _pushUiService.PushExecuted -= PushUiService_PushExecuted;
            _projectUiService.RefreshCompleted -= ProjectUIService_RefreshCompleted;
        }

        /// <summary>
        /// This is async void, so callers do not wait for it and exceptions are not returned to
        /// them. With no session, the label and tooltip keep their previous values.
        /// </summary>
        private async void CheckForCommits()
        {
            var session = _gitSourceControl.GetCurrentSession();
            if (session == null)
            {
                return;
            }
            
            var (label, toolTip) = await session.ExecuteAsync(GetCommits);

            Label = label;
            ToolTip = toolTip;
        }

        /// <summary>
        /// The tracking path is used only when TryGetRemoteDetails confirms both counts. Otherwise
        /// the history walk is used.
        /// </summary>
        internal (string Label, string ToolTip) GetCommits(IRepository repository)
        {
            Branch branch = repository.Head;

            if (TryGetRemoteDetails(branch, out BranchTrackingDetails trackingDetails))
            {
                return CountCommitsWhenRemoteExists(branch, trackingDetails);
            }

            return CountCommitsWhenNoRemote(repository);
        }

        /// <summary>
        /// The walk is topological and follows first parents only, from HEAD, so merged side
        /// branches are not counted.
        /// </summary>
        private (string Label, string ToolTip) CountCommitsWhenNoRemote(IRepository repository)
        {
            var commitFilter = new CommitFilter
            {
                SortBy = CommitSortStrategies.Topological,
                IncludeReachableFrom = repository.Head,
                FirstParentOnly = true
            };

            // The set holds the tip SHAs of all remote-tracking branches, not just the one for
            // HEAD's branch, and skips branches without a tip.
            var remoteBranchTips = new HashSet<string>(
                            from b in repository.Branches
                            where b.IsRemote
                            select b.Tip?.Sha into s
                            where s != null
                            select s
                           );

            int noUnpushedCommits = 0;

            // Counting stops at the first commit that is some remote branch's tip. For example,
            // three local commits on top of origin/main's tip give 3. If no remote tip is reached,
            // every first-parent commit is counted.
            foreach (var c in repository.Commits.QueryBy(commitFilter))
            {
                var sha = c.Sha;

                if (remoteBranchTips.Contains(sha))
                {
                    break;
                }

                noUnpushedCommits++;
            }

            string label = noUnpushedCommits.ToString();
            string toolTip = string.Format(Resources.GitUnpushedCommitsiewModel_GetCommits_NumberOfUnpushedCommits, noUnpushedCommits);

            return (label, toolTip);
        }

        /// <summary>
        /// The label shows only the ahead count, while the tooltip reports both counts. For
        /// example, ahead 2 and behind 1 gives the label "2" and a tooltip formatted with the
        /// branch name, 2 and 1. The "no unpushed commits" text appears only when both counts are
        /// 0.
        /// </summary>
        private (string Label, string ToolTip) CountCommitsWhenRemoteExists(Branch branch, BranchTrackingDetails trackingDetails)
        {
            int? ahead = trackingDetails.AheadBy;
            int? behind = trackingDetails.BehindBy;

            string label = ahead.ToString();
            string toolTip = ahead == 0 && behind == 0
                ? Resources.GitUnpushedCommitsiewModel_GetCommits_NoUnpushedCommits
                : string.Format(Resources.GitUnpushedCommitsiewModel_GetCommit_CommitsAheadOrBehind,
                    branch.FriendlyName, ahead, behind);

            return (label, toolTip);
        }

        /// <summary>
        /// The method returns false when there is no tracked branch or when either count is null.
        /// The out value is null when there is no tracked branch, and otherwise it is the tracking
        /// details, even if false is returned.
        /// </summary>
        private static bool TryGetRemoteDetails(Branch branch, out BranchTrackingDetails trackingDetails)
        {
            trackingDetails = null;

            if (branch.TrackedBranch == null)
                return false;

            trackingDetails = branch.TrackingDetails;

            return trackingDetails.AheadBy != null && trackingDetails.BehindBy != null;
        }
    }
}
