/*
 * Retrieves status for a repository path and passes the repository and its status to a callback.
 */
using System;
using LibGit2Sharp;

namespace UiPath.Studio.Plugin.Git.Interfaces.Core
{
	public interface IRepositoryStatusService
	{
		void RetrieveStatus(string repositoryPath, StatusOptions options, Action<IRepository, RepositoryStatus> sandboxedAction);
	}
}
