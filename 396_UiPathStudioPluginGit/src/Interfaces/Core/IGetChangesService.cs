/*
 * Lists changes either directly from a LibGit2Sharp repository or asynchronously through a Git
 * session.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Studio.SourceControl.Contracts.Interfaces;

namespace UiPath.Studio.Plugin.Git.Interfaces.Core
{
	public interface IGetChangesService
	{
		IEnumerable<IChange> GetChanges(LibGit2Sharp.IRepository repository);

		Task<IEnumerable<IChange>> GetChangesAsync(IGitSession session);
	}
}
