/*
 * Repository setup: clone a URL into a work directory, initialise or validate a path, and resolve
 * a working directory. It also lists remote references using a credentials handler.
 */
using System.Collections.Generic;
using LibGit2Sharp;
using LibGit2Sharp.Handlers;
using Repository = LibGit2Sharp.Repository;

namespace UiPath.Studio.Plugin.Git.Interfaces.Core
{
	public interface IRepositoryInit
	{
		string Clone(string sourceUrl, string workdirPath, CloneOptions options);
		string GetWorkingDirectory(string directory);
		string Init(string path);
		bool IsValid(string path);
		IEnumerable<Reference> ListRemoteReferences(string url, CredentialsHandler credentialsProvider);
	}
}
