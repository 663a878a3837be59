/*
 * Wraps the repository's own merge: IsInMerge reports an unfinished merge or unresolved conflicts.
 * Merge runs the merge with the working directory set as the current directory.
 */
using LibGit2Sharp;
using UiPath.Studio.Plugin.Git.Extensions;
using UiPath.Studio.Plugin.Git.Interfaces.Core;

namespace UiPath.Studio.Plugin.Git.Services.Core
{
    public class MergeService : IMergeService
    {
        private readonly IExecuteWithCurrentDirectoryService _currentDirectoryService;

        public MergeService(IExecuteWithCurrentDirectoryService currentDirectoryService)
        {
            _currentDirectoryService = currentDirectoryService;
        }

        public bool IsInMerge(IRepository repository)
        {
            // A merge in progress or any conflicted index entry both count, so conflicts left by
            // other operations are reported too.
            return repository.Info.CurrentOperation == CurrentOperation.Merge || !repository.Index.IsFullyMerged;
        }

        public MergeResult Merge(IRepository repository, Branch source, Signature merger)
        {
            // On conflicting files checkout writes our side, and a successful merge is committed
            // immediately with the given signature.
            var mergeOptions = new MergeOptions
            {
                FileConflictStrategy = CheckoutFileConflictStrategy.Ours,
                FastForwardStrategy = FastForwardStrategy.Default,
                CommitOnSuccess = true
            };
            
            return _currentDirectoryService.Execute(repository.GetWorkingDirectory(),
               () =>  repository.Merge(source.Tip, merger, mergeOptions));
        }
    }
}
