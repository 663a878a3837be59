/*
 * Rebase outcome: overwrite-conflict paths and a LibGit2Sharp RebaseStatus that may be null.
 */
using System.Collections.Generic;
using LibGit2Sharp;

namespace UiPath.Studio.Plugin.Git.Interfaces.Core
{
	public interface IRebaseOperationResult
	{
		IReadOnlyCollection<string> OverwriteConflicts { get; }

		RebaseStatus? Status { get; }
	}
}
