/*
 * Outcome of a rebase call: the LibGit2Sharp rebase status, null when no result was obtained, and
 * the conflicted paths.
 */
namespace UiPath.Studio.Plugin.Git.Interfaces.Core
{
    using System.Collections.Generic;

    using LibGit2Sharp;

    public class RebaseOperationResult: IRebaseOperationResult
    {
        public IReadOnlyCollection<string> OverwriteConflicts { get; set; }

        public RebaseStatus? Status { get; set; }
    }
}
