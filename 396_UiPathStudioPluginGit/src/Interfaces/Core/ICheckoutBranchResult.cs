/*
 * Outcome of a branch checkout: a success flag, read-only affected files and overwrite-conflict
 * paths.
 */
using System.Collections.Generic;

namespace UiPath.Studio.Plugin.Git.Interfaces.Core
{
	public interface ICheckoutBranchResult
	{
		IReadOnlyCollection<string> AffectedFiles { get; }

		IReadOnlyCollection<string> OverwriteConflicts { get; }

		bool Success { get; }
	}
}
