/*
 * Declares one operation, Reset, on a LibGit2Sharp repository.
 */
using LibGit2Sharp;

namespace UiPath.Studio.Plugin.Git.Interfaces.Core
{
	public interface IResetService
	{
		void Reset(IRepository repository);
	}
}
