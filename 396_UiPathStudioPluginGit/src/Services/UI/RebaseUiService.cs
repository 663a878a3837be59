/*
 * Rebases the current branch and turns the outcome into UI actions. Rebase runs the core rebase
 * inside the session, using the HEAD committer as identity. HandleRebaseResult then opens conflict
 * resolution, lists files that would be overwritten, or reports whether the rebase completed.
 */
using System.Linq;
using System.Threading.Tasks;
using LibGit2Sharp;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Git.Interfaces.Core;
using UiPath.Studio.Plugin.Git.Interfaces.UI;
using UiPath.Studio.Plugin.Git.LocalizationResources;

namespace UiPath.Studio.Plugin.Git.Services.UI
{
    public class RebaseUiService : IRebaseUiService
    {
        private readonly IConflictsUiService _conflictsUiService;
        private readonly IMessageBoxService _messageBoxService;
        private readonly INotifyOverwriteConflictsService _notifyOverwriteConflictsService;
        private readonly IRebaseService _rebaseService;

        public RebaseUiService(
            IRebaseService rebaseService,
            IConflictsUiService conflictsUiService,
            IMessageBoxService messageBoxService,
            INotifyOverwriteConflictsService notifyOverwriteConflictsService)
        {
            _rebaseService = rebaseService;
            _conflictsUiService = conflictsUiService;
            _messageBoxService = messageBoxService;
            _notifyOverwriteConflictsService = notifyOverwriteConflictsService;
        }

        /// <summary>
        /// Returns null when there is no result; otherwise true or false tells whether the rebase
        /// has finished.
        /// </summary>
        public async Task<bool?> HandleRebaseResult(IGitSession session, IRebaseOperationResult result)
        {
            if (result == null) return null;
            switch (result.Status)
            {
                case RebaseStatus.Conflicts:
                    await _conflictsUiService.SolveConflicts(session);
                    // After the conflict UI closes, true means the repository reports no operation
                    // in progress and false means the rebase is still pending.
                    var inRebase = await session.ExecuteAsync(r => r.Info.CurrentOperation == CurrentOperation.None);
                    return inRebase;

                default:
                    // Files that would be overwritten block the rebase; they are listed to the
                    // user and the result is false whatever the status.
                    if (result.OverwriteConflicts?.Count() > 0)
                    {
                        _notifyOverwriteConflictsService.Show(result.OverwriteConflicts, session.WorkingDirectory,
                            Resources.RebaseBranch);
                        return false;
                    }

                    return result.Status == RebaseStatus.Complete;
            }
        }

        public async Task Rebase(IGitSession session, string newReference = null)
        {
            var result = await session.ExecuteAsync(r => RebaseInternal(r, newReference));
            await HandleRebaseResult(session, result);
        }

        private IRebaseOperationResult RebaseInternal(IRepository repository, string newReferenceName)
        {
            // The HEAD tip's committer name and e-mail become the rebase identity, so HEAD must
            // have a commit.
            var signature = repository.Head.Tip.Committer;
            var identity = new Identity(signature.Name, signature.Email);
            // A null name passes a null branch to the rebase service.
            var newReference = newReferenceName == null ? null : repository.Branches[newReferenceName];
            return _rebaseService.Rebase(repository, identity, newReference);
        }
    }
}
