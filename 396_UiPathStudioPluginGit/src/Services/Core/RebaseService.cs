/*
 * Runs rebase start, continue and abort through LibGit2Sharp, each with the repository working
 * directory as the current directory via the injected service. Start and continue share
 * ExecuteWithRebaseContext, which builds RebaseOptions that keep the incoming side on file
 * conflicts and record each conflict-notified path, then packs the status and those paths into a
 * RebaseOperationResult. Library errors with two specific codes are absorbed, so the caller still
 * gets a result, with a null status. Abort instead turns any library error into a
 * RecoverableException.
 */
namespace UiPath.Studio.Plugin.Git.Services.Core
{
    using Contracts;
    using Extensions;
    using Interfaces.Core;

    using LibGit2Sharp;
    using LibGit2Sharp.Core;

    using LocalizationResources;

    using System;
    using System.Collections.Generic;

    public class RebaseService : IRebaseService
    {
        private readonly IExecuteWithCurrentDirectoryService _currentDirectoryService;
        public RebaseService(IExecuteWithCurrentDirectoryService currentDirectoryService)
        {
            _currentDirectoryService = currentDirectoryService;
        }

        public void Abort(IRepository repository)
        {
            // Any LibGit2SharpException from Rebase.Abort is rewrapped as a RecoverableException
            // carrying the failed-to-abort message and the GIT resource, with the original as
            // inner exception.
            _currentDirectoryService.Execute(repository.GetWorkingDirectory(), () =>
            {
                try
                {
                    repository.Rebase.Abort();
                }
                catch (LibGit2SharpException ex)
                {
                    throw new RecoverableException(Resources.FailedToAbort, Resources.GIT, ex);
                }
                // Abort ignores this value.
                return true;
            });
        }

        public IRebaseOperationResult Continue(IRepository repository, Identity identity)
        {
            // Continue resumes the current rebase, using identity for the commits it creates;
            // conflicts and status come back through the shared wrapper.
            return ExecuteWithRebaseContext(rebaseOptions => 
                _currentDirectoryService.Execute(repository.GetWorkingDirectory(), () =>
                    repository.Rebase.Continue(identity, rebaseOptions)));
        }

        public bool IsInRebase(IRepository repository)
        {
            var currentOp = repository.Info.CurrentOperation;
            // True for any of the three rebase kinds LibGit2Sharp can report as the current
            // operation; merges, cherry-picks and everything else give false.
            return currentOp == CurrentOperation.RebaseMerge || currentOp == CurrentOperation.Rebase || currentOp == CurrentOperation.RebaseInteractive;
        }

        public IRebaseOperationResult Rebase(IRepository repository, Identity identity, Branch newReference = null)
        {
            // Without an explicit target, HEAD's upstream is used; a null Head or a branch with no
            // tracked branch leaves nothing to rebase onto.
            newReference = newReference ?? repository.Head?.TrackedBranch;
            if (newReference == null)
            {
                // Returning null rather than an empty result tells the caller there was no target,
                // and no rebase is attempted.
                return null;
            }

            // Rebases HEAD onto newReference; passing null for the onto argument leaves
            // LibGit2Sharp to use the upstream itself.
            return ExecuteWithRebaseContext(rebaseOptions =>
                _currentDirectoryService.Execute(repository.GetWorkingDirectory(), () => 
                    repository.Rebase.Start(repository.Head, newReference, null, identity, rebaseOptions)));
        }

        /// <summary>
        /// Every call gets fresh options and a fresh conflict list. The checkout callback fills the
        /// list while the action runs, and the list is read only after the action returns.
        /// </summary>
        private IRebaseOperationResult ExecuteWithRebaseContext(Func<RebaseOptions, RebaseResult> action)
        {
            var conflictedFiles = new List<string>();
            var rebaseResult = new RebaseOperationResult();
            // Theirs makes checkout keep the incoming side for conflicting files, and the Conflict
            // notify flag restricts callbacks to conflicting paths, so each callback path is one
            // overwrite conflict; returning true lets checkout continue.
            var rebaseOptions = new RebaseOptions
                                    {
                                        FileConflictStrategy = CheckoutFileConflictStrategy.Theirs,
                                        CheckoutNotifyFlags = CheckoutNotifyFlags.Conflict,
                                        OnCheckoutNotify = (path, notifyFlags) =>
                                        {
                                            conflictedFiles.Add(path);
                                            return true;
                                        }
                                    };
            try
            {
                RebaseResult result = null;
                // Errors matching the two codes below are swallowed, leaving result null and
                // Status unset. Any other exception propagates after the finally block runs.
                try
                {
                    result = action(rebaseOptions);
                }
                catch (LibGit2SharpException ex) when (IsReferenceNotFoundException(ex))
                {
                }
                catch (LibGit2SharpException ex) when (IsConflictException(ex))
                {
                }

                if (result != null)
                {
                    rebaseResult.Status = result.Status;
                }
                // Conflict paths are returned even when the action threw, so the caller can report
                // them alongside a null Status.
                rebaseResult.OverwriteConflicts = conflictedFiles.AsReadOnly();
            }
            finally
            {
                // Clears the callback so the options object no longer holds the closure over
                // conflictedFiles.
                rebaseOptions.OnCheckoutNotify = null;
            }
            return rebaseResult;
        }

        private bool IsConflictException(LibGit2SharpException libGit2SharpException)
        {
            // Matches on the numeric error code -13 alone, whatever the category.
            return (int)libGit2SharpException.GitErrorCode == -13;
        }

        private bool IsReferenceNotFoundException(LibGit2SharpException ex)
        {
            // Requires both the Reference category and code -3, so the same code in another
            // category is not swallowed.
            return ex.GitErrorCategory == LibGit2Sharp.Core.GitErrorCategory.Reference &&
                   (int)ex.GitErrorCode == -3;
        }
    }
}
