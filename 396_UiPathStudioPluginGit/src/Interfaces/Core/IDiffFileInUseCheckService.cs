/*
 * Looks for a file in use across the two trees of a diff.
 */
using LibGit2Sharp;

namespace UiPath.Studio.Plugin.Git.Interfaces.Core
{
	public interface IDiffFileInUseCheckService
	{
		FileInUseResult TryFindFileInUseForDiff(IRepository repository, Tree diffLeft, Tree diffRight);
	}
}
