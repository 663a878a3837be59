/*
 * Checks, before a new Git operation, that no rebase, merge or other operation is in progress in
 * the session's repository. A rebase or merge makes the service ask the user whether to abort it.
 * If the user agrees, the service aborts through the abort service inside the session. Any other
 * in-progress operation is reported as an error and never aborted. The checks run in a fixed
 * order: rebase first, then merge, then the repository's current-operation state. The caller may
 * go on only when the result is true.
 */
using System.Threading.Tasks;
using LibGit2Sharp;
using UiPath.Studio.Plugin.Git.Interfaces.Core;
using UiPath.Studio.Plugin.Git.Interfaces.UI;
using UiPath.Studio.Contracts.Desktop;
using Resources = UiPath.Studio.Plugin.Git.LocalizationResources.Resources;

namespace UiPath.Studio.Plugin.Git.Services.UI
{
    public class AbortUiService : IAbortUiService
    {
        private readonly IAbortService _abortService;
        private readonly IMergeService _mergeService;
        private readonly IMessageBoxService _messageBoxService;
        private readonly IRebaseService _rebaseService;

        public AbortUiService(
            IMessageBoxService messageBoxService, IRebaseService rebaseService, IMergeService mergeService, IAbortService abortService)
        {
            _messageBoxService = messageBoxService;
            _rebaseService = rebaseService;
            _mergeService = mergeService;
            _abortService = abortService;
        }

        /// <summary>
        /// A repository that is rebasing and whose user agrees to abort goes on to the merge check
        /// and then to CurrentOperation. So the final check sees the state after the abort.
        /// </summary>
        public async Task<bool> EnsureNoOperationInProgress(IGitSession session)
        {
            if (!await EnsureNotCurrentlyRebasing(session))
            {
                return false;
            }

            if (!await EnsureNotCurrentlyMerging(session))
            {
                return false;
            }

            // This catch-all runs after the two dedicated checks and shows the raw operation name
            // as error details without offering an abort.
            var currentOperation = await session.ExecuteAsync(r => r.Info.CurrentOperation);
            if (currentOperation != CurrentOperation.None)
            {
                _messageBoxService.Error(Resources.AnotherOperationInProgress).WithDetails(currentOperation.ToString()).Show();
                return false;
            }

            return true;
        }

        private async Task<bool> EnsureNotCurrentlyMerging(IGitSession session)
        {
            var isInMerge = await session.ExecuteAsync(r => _mergeService.IsInMerge(r));
            if (!isInMerge)
            {
                return true;
            }

            return await ShowAbortMessage(session, Resources.AbortMerge);
        }

        private async Task<bool> EnsureNotCurrentlyRebasing(IGitSession session)
        {
            var isInRebase = await session.ExecuteAsync(r => _rebaseService.IsInRebase(r));
            if (!isInRebase)
            {
                return true;
            }

            return  await ShowAbortMessage(session, Resources.AbortRebase);
        }

        /// <summary>
        /// Only an explicit true from the question box aborts. A false or null answer, such as a
        /// closed dialog, returns false. The abort runs inside the session so it uses the session's
        /// repository.
        /// </summary>
        private async Task<bool> ShowAbortMessage(IGitSession session, string message)
        {
            var result = _messageBoxService.ShowQuestion(message, Resources.GIT);
            if (result == true)
            {
                return await session.ExecuteAsync(r =>
                {
                    _abortService.Abort(r);
                    return true;
                });
            }

            return false;
        }
    }
}
