/*
 * Pulls into a repository and returns an IPullResult.
 */
using LibGit2Sharp;

namespace UiPath.Studio.Plugin.Git.Interfaces.Core
{
	public interface IPullService
	{
		IPullResult Pull(IRepository repository);
	}
}
