/*
 * Exports repository content to a path, either a file at a revision or a blob by object id, and
 * reports success as a bool.
 */
using LibGit2Sharp;
using UiPath.Studio.SourceControl.Contracts.Models;

namespace UiPath.Studio.Plugin.Git.Interfaces.Core
{
	public interface IGitExportItemService
	{
		bool Export(IRepository repository, string filePath, string exportPath, Revision revision);
		bool Export(IRepository repository, string exportPath, ObjectId blobId);
	}
}
