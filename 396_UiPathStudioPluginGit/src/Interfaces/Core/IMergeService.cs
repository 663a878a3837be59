/*
 * Reports whether a repository is in a merge, and merges a source branch using a merger signature.
 */
using LibGit2Sharp;

namespace UiPath.Studio.Plugin.Git.Interfaces.Core
{
	public interface IMergeService
	{
		bool IsInMerge(IRepository repository);

		MergeResult Merge(IRepository repository, Branch source, Signature merger);
	}
}
