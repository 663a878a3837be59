/*
 * Enumerates the paths of files that differ between two commits of a repository.
 */
using System.Collections.Generic;
using LibGit2Sharp;

namespace UiPath.Studio.Plugin.Git.Interfaces.Core
{
	public interface ICompareCommitsService
	{
		IEnumerable<string> EnumerateChangedFiles(IRepository repository, Commit firstCommit, Commit secondCommit);
	}
}
