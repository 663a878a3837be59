/*
 * Wraps four LibGit2Sharp commands: checkout, pull, stage and unstage. Each takes the repository
 * as its first argument, and the registry binds the implementation as Transient.
 */
using LibGit2Sharp;

namespace UiPath.Studio.Plugin.Git.Interfaces.Core
{
	public interface ICommandsWrapper
	{
		Branch Checkout(IRepository repository, Branch branch, CheckoutOptions options);

		MergeResult Pull(IRepository repository, Signature merger, PullOptions options);

		void Stage(IRepository repository, string path);

		void Unstage(IRepository repository, string path);
	}
}
