/*
 * Switches a repository to another branch and reports which files the switch touched or would have
 * overwritten. It first diffs the current head tree against the target tree and stops with a
 * recoverable error if a file in that diff is locked. The checkout then runs with the working
 * directory as the current directory. The head tips from before and after are compared to list
 * affected files. On a conflict exception, the caller gets a result where Success was never set to
 * true, along with the collected conflicting paths.
 */
using System.Collections.Generic;
using System.Linq;
using LibGit2Sharp;
using LibGit2Sharp.Core;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Git.Extensions;
using UiPath.Studio.Plugin.Git.Interfaces.Core;

namespace UiPath.Studio.Plugin.Git.Services.Core
{
    public class CheckoutBranchService : ICheckoutBranchService
    {
        private readonly ICommandsWrapper _commandsWrapper;
        private readonly ICompareCommitsService _compareCommitsService;
        private readonly IDiffFileInUseCheckService _fileInUseCheckService;
        private readonly IExecuteWithCurrentDirectoryService _currentDirectoryService;

        public CheckoutBranchService(IExecuteWithCurrentDirectoryService currentDirectoryService,
            ICompareCommitsService compareCommitsService,
            IDiffFileInUseCheckService fileInUseCheckService,
            ICommandsWrapper commandsWrapper)
        {
            _currentDirectoryService = currentDirectoryService;
            _compareCommitsService = compareCommitsService;
            _fileInUseCheckService = fileInUseCheckService;
            _commandsWrapper = commandsWrapper;
        }

        public ICheckoutBranchResult Checkout(IRepository repository, Branch branch)
        {
            var conflictedFiles = new List<string>();

            var fileInUseResult = _fileInUseCheckService.TryFindFileInUseForDiff(repository, repository.Head?.Tip?.Tree, branch?.Tip?.Tree);
            if (!string.IsNullOrEmpty(fileInUseResult?.FileInUse))
            {
                throw new RecoverableException(string.Format(LocalizationResources.Resources.SwitchBranchFileInUseError, fileInUseResult.FileInUse), LocalizationResources.Resources.CheckoutBranch);
            }

            // Only conflict notifications are requested, and returning true lets checkout go on,
            // so every conflicting path is collected rather than just the first.
            var options = new CheckoutOptions
            {
                CheckoutNotifyFlags = CheckoutNotifyFlags.Conflict,
                OnCheckoutNotify = (path, notifyFlags) =>
                {
                    conflictedFiles.Add(path);
                    return true;
                }
            };

            var result = new CheckoutBranchResult();
            try
            {
                // Head tip is read before and after the checkout so the diff between the two
                // yields every file the switch changed, including added and removed ones.
                var startCommit = repository.Head.Tip;
                _currentDirectoryService.Execute(repository.GetWorkingDirectory(), () => _commandsWrapper.Checkout(repository, branch, options));

                var endCommit = repository.Head.Tip;
                result.AffectedFiles = _compareCommitsService.EnumerateChangedFiles(repository, startCommit, endCommit).ToList().AsReadOnly();
                result.Success = true;
            }
            catch (LibGit2SharpException e) when (IsConflictException(e))
            {
            }
            finally
            {
                // Detaches the callback once checkout ends, whether it succeeded or threw, so no
                // later notification appends to the list.
                options.OnCheckoutNotify = null;
            }

            if (conflictedFiles.Any())
            {
                result.OverwriteConflicts = conflictedFiles.AsReadOnly();
            }

            return result;
        }

        /// <summary>
        /// Compares the raw error code with a fixed value; Checkout treats a match as a conflict
        /// and swallows it.
        /// </summary>
        public static bool IsConflictException(LibGit2SharpException libGit2SharpException)
        {
            // there is no constant defined for this
            var conflictErrorCode = -13;
            return ((int)libGit2SharpException.GitErrorCode) == conflictErrorCode;
        }
    }
}
