/*
 * Check-in step for publishing: opens the Git commit flow with the given title.
 */
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Git.Interfaces.UI;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Shared.Services.UI;

namespace UiPath.Studio.Plugin.Git.Services.UI
{
    public class GitCheckInOnPublishBehavior : ICheckInOnPublishBehavior
    {
        private readonly ICommitUiService _commitUiService;

        public GitCheckInOnPublishBehavior(ICommitUiService commitUiService)
        {
            _commitUiService = commitUiService;
        }

        public async Task ShowCheckInDialog(string title)
        {
            // This sets both throw flags, ThrowOnCancel and ThrowOnNoChanges, unlike the
            // copy-project commit. As a result, the publish caller gets an exception when the user
            // cancels or when there is nothing to commit.
            CheckInCommandArgs commandArgs = new CheckInCommandArgs
            {
                SurpressFeedbackOnNoChanges = true,
                Title = title,
                ThrowOnCancel = true,
                ThrowOnNoChanges = true
            };
            await _commitUiService.CommitCommandExecuteAsync(commandArgs);
        }
    }
}
