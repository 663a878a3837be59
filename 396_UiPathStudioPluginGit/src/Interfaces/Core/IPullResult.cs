/*
 * Pull outcome: a remote-branch-not-found flag and the nested rebase result.
 */
namespace UiPath.Studio.Plugin.Git.Interfaces.Core
{
	public interface IPullResult
	{
		bool RemoteBranchNotFound { get; }

		IRebaseOperationResult RebaseResult { get; }
	}
}
