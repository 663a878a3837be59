/*
 * Pushes a repository to a RemoteModel, with an optional forced push.
 */
using LibGit2Sharp;
using UiPath.Studio.Plugin.Git.Branches.Models;

namespace UiPath.Studio.Plugin.Git.Interfaces.Core
{
	public interface IPushService
	{
		void Push(IRepository repository, RemoteModel remote, bool forcePush);
	}
}
