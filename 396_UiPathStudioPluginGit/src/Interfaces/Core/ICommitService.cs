/*
 * Commits asynchronously from a Git session, the changed items to include and the commit
 * arguments, and returns an ICommitResult.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Studio.SourceControl.Contracts.Interfaces;

namespace UiPath.Studio.Plugin.Git.Interfaces.Core
{
	public interface ICommitService
	{
		Task<ICommitResult> CommitAsync(IGitSession session, IReadOnlyCollection<IChange> changedItems, ICommitArgs commitArgs);
	}
}
