/*
 * Checks out a branch in a repository and returns an ICheckoutBranchResult.
 */
using LibGit2Sharp;

namespace UiPath.Studio.Plugin.Git.Interfaces.Core
{
	public interface ICheckoutBranchService
	{
		ICheckoutBranchResult Checkout(IRepository repository, Branch branch);
	}
}
