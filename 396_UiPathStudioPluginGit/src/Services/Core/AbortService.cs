/*
 * Backs out of an unfinished rebase or merge. Abort checks for a rebase first and, if it finds
 * one, aborts it and returns; otherwise it undoes a pending merge with a reset.
 */
using LibGit2Sharp;
using UiPath.Studio.Plugin.Git.Interfaces.Core;

namespace UiPath.Studio.Plugin.Git.Services.Core
{
    public class AbortService : IAbortService
    {
        private readonly IMergeService _mergeService;
        private readonly IRebaseService _rebaseService;
        private readonly IResetService _resetService;

        public AbortService(IRebaseService rebaseService, IMergeService mergeService, IResetService resetService)
        {
            _rebaseService = rebaseService;
            _mergeService = mergeService;
            _resetService = resetService;
        }

        public void Abort(IRepository repository)
        {
            if (_rebaseService.IsInRebase(repository))
            {
                _rebaseService.Abort(repository);
                return;
            }

            // The merge is undone through the reset service rather than a merge-specific abort,
            // and when neither operation is pending nothing happens.
            if (_mergeService.IsInMerge(repository)) _resetService.Reset(repository);
        }
    }
}
