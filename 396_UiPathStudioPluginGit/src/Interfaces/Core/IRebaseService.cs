/*
 * Starts, continues, aborts and detects a rebase. Rebase takes an identity and an optional target
 * branch that defaults to null.
 */
using LibGit2Sharp;

namespace UiPath.Studio.Plugin.Git.Interfaces.Core
{
	public interface IRebaseService
	{
		void Abort(IRepository repository);
		IRebaseOperationResult Continue(IRepository repository, Identity identity);
		bool IsInRebase(IRepository repository);

		IRebaseOperationResult Rebase(IRepository repository, Identity identity, Branch newReference = null);
	}
}
