/*
 * Declares one void operation, Abort, on a LibGit2Sharp repository.
 */
using LibGit2Sharp;

namespace UiPath.Studio.Plugin.Git.Interfaces.Core
{
	public interface IAbortService
	{
		void Abort(IRepository repository);
	}
}
